/*
 * Base for project view models that adds a Title, an IsInit flag and an abstract Save that every
 * derived class supplies. Save is subscribed to PropertyChanged, so it runs on every property
 * change, Title included, and IsInit is not checked here. Error always returns an empty string.
 */
using GalaSoft.MvvmLight.Threading;
using System.ComponentModel;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTAbstractProjectViewModel<T> : GTAbstractHasToolTipViewModel<T> where T : GTAbstractToolTipViewModel
  {
    #region Private Members

    private string _title;

    protected bool IsInit;

    #endregion
    #region Public Properties
    public override string Error => string.Empty;

    public string Title
    {
      get => _title;
      set => SetProperty(ref _title, value);
    }

    #endregion

    protected GTAbstractProjectViewModel()
    {
      PropertyChanged += Save;
    }

    protected abstract void Save(object sender, PropertyChangedEventArgs e);

    ~GTAbstractProjectViewModel()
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
