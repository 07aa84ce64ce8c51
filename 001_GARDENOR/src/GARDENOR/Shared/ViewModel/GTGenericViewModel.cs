/*
 * Generic base that pairs a view model with a record Tbl of type T and saves it through GTDataBase
 * on each property change once IsInit is true. Save handles only GTTblSystemEnvDto and
 * GTCreoProjectDto, so for any other T nothing is written. Dispose and the finalizer both
 * unsubscribe Save, and Dispose suppresses finalization.
 */
using System;
using System.ComponentModel;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Properties;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.DB.DTO;
using Shared.ViewModel;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTGenericViewModel<T, U> : GTAbstractHasToolTipViewModel<U>, IGTHasFetch, IDisposable where U : GTAbstractToolTipViewModel
  {
    public abstract void FetchData();
    #region Public Properties

    public T Tbl { get; protected set; }
    
    protected bool IsInit;

    #endregion

    protected GTGenericViewModel(T tbl)
    {
      Tbl = tbl;
      PropertyChanged += Save;
    }
    
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      ReleaseUnmanagedResources();
    }

    private void ReleaseUnmanagedResources()
    {
      PropertyChanged -= Save;
    }

    private void Save(object sender, PropertyChangedEventArgs e)
    {
      if (!IsInit)
        return;
      // The exact runtime type must match, so a subclass of either DTO is not saved.
      if (Tbl.GetType() == typeof (GTTblSystemEnvDto))
        GTDataBase.GetInstance().SaveSystemEnv(Tbl as GTTblSystemEnvDto);
      else if (Tbl.GetType() == typeof (GTCreoProjectDto))
        GTDataBase.GetInstance().SaveProject(Tbl as GTCreoProjectDto);
    }

    ~GTGenericViewModel()
    {
      // Unlike the other bases, the finalizer removes the handler directly on the finalizer thread
      // rather than through the UI dispatcher.
      Dispose(false);
    }
  }
}
