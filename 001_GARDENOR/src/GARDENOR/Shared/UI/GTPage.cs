/*
 * Page base class with a lazy depth-first search of the visual tree for descendants of a given
 * type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GARDENOR.Shared.UI
{
   public class GTPage : System.Windows.Controls.Page
   {
      /// <summary>
      /// Yields in pre-order, each parent before its own children; depObj itself is never yielded,
      /// and null gives an empty sequence.
      /// </summary>
      protected static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
      {
         if (depObj == null)
            yield break;

         for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
         {
            DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

            if (child is T)
               yield return (T)child;

            foreach (var childOfChild in FindVisualChildren<T>(child))
               yield return childOfChild;
         }
      }
   }
}
