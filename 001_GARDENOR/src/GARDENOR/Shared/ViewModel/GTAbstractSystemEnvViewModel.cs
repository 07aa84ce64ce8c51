/*
 * Base view model for editing one system-environment record: FetchData loads it by id and clears
 * IsInit, and Save writes it back on each property change once IsInit is true again. Unlike the
 * sync-server base, the record SaveSystemEnv returns is discarded, so TblSystemEnv keeps the
 * loaded object.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Properties;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.DB.DTO;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTAbstractSystemEnvViewModel<T> : GTAbstractHasToolTipViewModel<T> where T : GTAbstractToolTipViewModel
  {
    #region Private Members

    private string _title;
    protected bool IsInit;
    protected GTTblSystemEnvDto TblSystemEnv;
    #endregion
    #region Public Properties

    public string Title
    {
      get => _title;
      set => SetProperty(ref _title, value);
    }
    #endregion

    protected GTAbstractSystemEnvViewModel()
    {
      PropertyChanged += Save;
    }

    public virtual void FetchData(long id, GTAccessGroupType type)
    {
      // Cleared first so that property changes while loading do not save a partly filled record;
      // an override sets IsInit back to true after calling this and loading its own fields. The
      // type argument is not read by this base method.
      IsInit = false;
      TblSystemEnv = GTDataBase.GetInstance().GetSystemEnv(id);
    }

    private void Save(object sender, PropertyChangedEventArgs args)
    {
      if (IsInit)
        GTDataBase.GetInstance().SaveSystemEnv(TblSystemEnv);
    }

    ~GTAbstractSystemEnvViewModel()
    {
      try
      {
        DispatcherHelper.CheckBeginInvokeOnUI(() => PropertyChanged -= Save);
      }
      catch
      {
        // ignored
      }
    }
  }
}
