/*
 * Generic base that keeps a tooltip view model of type T in step with its own public properties.
 * The constructor creates T and subscribes GenerateToolTips, which refreshes the tooltip of the
 * property that changed. InitToolTips fills the tooltips of all properties on a background task
 * and fixes the global flag that later refreshes reuse.
 */
using GalaSoft.MvvmLight.Threading;
using GARDENOR.ViewModel;
using Shared.i18n;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTAbstractHasToolTipViewModel<T> : GTGenericProjectAdminViewModel, IGTHasToolTip where T : GTAbstractToolTipViewModel
  {
    private bool _isGlobal;
    private T _toolTips;

    public T ToolTips
    {
      get => _toolTips;
      set => SetProperty(ref _toolTips, value);
    }

    protected GTAbstractHasToolTipViewModel()
    {
      // Activator.CreateInstance needs T to have a public parameterless constructor, otherwise
      // construction throws.
      ToolTips = (T)Activator.CreateInstance(typeof(T));
      PropertyChanged += GenerateToolTips;
    }

    public GTAdminParameterToolTip GetToolTip(string parameterName)
    {
      return ToolTips.GetToolTip(parameterName);
    }


    protected void GenerateToolTips(object sender, PropertyChangedEventArgs e)
    {
      try
      {
        // Skipped so that replacing the tooltip object itself does not ask it for a "ToolTips"
        // tooltip.
        if (e.PropertyName == nameof(ToolTips))
          return;
        ToolTips.GenerateTooltip(e.PropertyName, GetType().GetProperty(e.PropertyName)?.GetValue(this)?.ToString(),
        _isGlobal);
      }
      catch
      {
        // ignored
      }
    }

    protected void InitToolTips(bool isGlobal)
    {
      _isGlobal = isGlobal;
      // InitToolTips returns before the tooltips are filled, and the task reads property values
      // off the calling thread; a failing property is skipped and the loop goes on.
      new Task(() =>
      {
        PropertyInfo[] properties = GetType().GetProperties();
        foreach (var property in properties)
        {
          try
          {
            ToolTips.GenerateTooltip(property.Name, property.GetValue(this)?.ToString(), _isGlobal);
          }
          catch
          {
            // ignored
          }
        }
      }).Start();
    }

    ~GTAbstractHasToolTipViewModel()
    {
      try
      {
        DispatcherHelper.CheckBeginInvokeOnUI(() => PropertyChanged -= GenerateToolTips);
      }
      catch
      {
        // ignored
      }
    }
  }
}
