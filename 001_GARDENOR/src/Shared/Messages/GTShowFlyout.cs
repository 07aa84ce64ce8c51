/*
 * Message describing a flyout to show or hide. It carries a position, plus either content with an
 * optional action to run after loading, or an information element. By default it is hidden and at
 * the top.
 */
using System;
using System.Windows;

namespace Shared.Messages
{
    public class GTShowFlyout
    {
        public enum GTFlyoutPosition { Top, Left, Right, Bottom }

        public GTFlyoutPosition Position { get; }

        public bool Show { get; }

        public FrameworkElement Content { get; }

        public UIElement InformationUi { get; }

        public Action PostLoad { get; }

        public GTShowFlyout(GTFlyoutPosition position = GTFlyoutPosition.Top, bool show = false, FrameworkElement content = null, Action postLoad = null)
        {
            PostLoad = postLoad;
            Position = position;
            Show = show;
            Content = content;
        }

        public GTShowFlyout(GTFlyoutPosition position, bool show, UIElement informationUi)
            : this(position, show)
        {
            InformationUi = informationUi;
        }
    }
}
