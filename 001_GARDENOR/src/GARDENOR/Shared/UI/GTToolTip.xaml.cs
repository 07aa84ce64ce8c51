/*
 * Tooltip with a string header property and its own default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARDENOR.Shared.UI
{
   public class GTToolTip : System.Windows.Controls.ToolTip
   {
       public static readonly DependencyProperty ToolTipHeaderProperty;

      public string ToolTipHeader
      {
         get
         {
            return (string)GetValue(ToolTipHeaderProperty);
         }
         set
         {
            SetValue(ToolTipHeaderProperty, value);
         }
      }

      static GTToolTip()
      {
         ToolTipHeaderProperty = DependencyProperty.Register("ToolTipHeader", typeof(string), typeof(GTToolTip));
         DefaultStyleKeyProperty.OverrideMetadata(typeof(GTToolTip), new FrameworkPropertyMetadata(typeof(GTToolTip)));
         // Overrides ShowDuration metadata for DependencyObject. Once this static constructor
         // runs, every element type without its own override gets int.MaxValue milliseconds as its
         // default display time, not only GTToolTip.
         ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata((object)int.MaxValue));
      }
   }
}
