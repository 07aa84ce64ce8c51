/*
 * Base user control whose tooltip-opening handler fills a control's ToolTip with data looked up by
 * the control's Tag from an IGTHasToolTip DataContext.
 */
using GARDENOR.Shared.ViewModel;
using GARDENOR.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Shared.Extensions;

namespace GARDENOR.Shared.UI.Generics
{
    public class GTUserControl : UserControl
    {
        protected void RefreshToolTipValues(object sender, ToolTipEventArgs e)
        {
            var tbCtrl = sender as FrameworkElement;
            if (tbCtrl == null) return;
            GTAdminParameterToolTip toolTipObject = (DataContext as IGTHasToolTip)?.GetToolTip(tbCtrl.Tag.ToString());

            ToolTip tp = tbCtrl.ToolTip as ToolTip;
            if (tp == null) return;
            tp.DataContext = toolTipObject;
            // With no data or an empty value, the tooltip is closed and the event is marked
            // handled, so nothing empty pops up.
            if (toolTipObject != null && !toolTipObject.Value.IsEmpty()) return;
            tp.IsOpen = false;
            e.Handled = true;
        }
    }
}
