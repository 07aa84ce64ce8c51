// Stand-in for MahApps.Metro (not served here): TreeHelper, searching an element's children in
// the logical and the visual tree.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// The first child of type T with that name, searched depth first; null when none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            return Descendants(parent).OfType<T>()
                .FirstOrDefault(child => string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName);
        }

        /// <summary>
        /// Every child of type T below source, each once.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source) where T : DependencyObject
        {
            return Descendants(source).OfType<T>();
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject parent)
        {
            var seen = new HashSet<DependencyObject> { parent };
            var stack = new Stack<DependencyObject>(Children(parent).Reverse());
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                if (!seen.Add(current))
                    continue;
                yield return current;
                foreach (var child in Children(current).Reverse())
                    stack.Push(child);
            }
        }

        private static IEnumerable<DependencyObject> Children(DependencyObject parent)
        {
            var children = LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>().ToList();
            if (parent is Visual)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                    children.Add(VisualTreeHelper.GetChild(parent, i));
            }

            return children;
        }
    }
}
