// Stand-in for GongSolutions.WPF.DragDrop (not served here): the drop target contract of the view
// models, which DragDrop.cs calls with the drop info it fills.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragInfo
    {
        IEnumerable SourceCollection { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }

        IDragInfo DragInfo { get; }

        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }

        int InsertIndex { get; }

        object TargetItem { get; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// The kinds of marking a drop target asks for while something is dragged over it.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);

        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    public sealed class DropTargetHighlightAdorner
    {
    }

    public sealed class DropTargetInsertionAdorner
    {
    }
}
