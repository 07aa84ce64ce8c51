/*
 * Describes a flyout request: which edge, whether to show or hide, optional content, and whether a
 * click closes it. Callback receives the message itself and, unlike the other properties, can be
 * replaced after construction.
 */
using System;
using System.Windows.Controls;

namespace RENNELIO.Messages {
    internal class GTShowFlyout {
        internal GTShowFlyout(GTFlyoutPosition position, bool show, UserControl content = null, Action<GTShowFlyout> callback = null, bool closeOnClick = true) {
            Position = position;
            Show = show;
            Content = content;
            Callback = callback;
            CloseOnClick = closeOnClick;
        }

        public UserControl Content { get; }
        public GTFlyoutPosition Position { get; }
        public bool Show { get; }

        public Action<GTShowFlyout> Callback { get; set; }
        public bool CloseOnClick { get; }

        public enum GTFlyoutPosition {
            Top = 0,
            Left = 1,
            Right = 2,
            Bottom = 3
        }
    }
}
