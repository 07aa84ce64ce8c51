/*
 * Static navigation helpers for one shared Frame, which must be assigned before any call except
 * Refresh.
 */
using System;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;

namespace Shared.Navigation
{
    public static class GTCompareNavigation
    {
        public static Frame Frame { get; set; }

        public static void GoBack()
        {
            if (Frame.CanGoBack)
                Frame.GoBack();
        }

        public static bool Navigate(Uri sourcePageUri, object extraData = null)
        {
            // Returns true without navigating when the frame already shows this URI; otherwise
            // returns the result of Frame.Navigate.
            return Frame.CurrentSource == sourcePageUri || Frame.Navigate(sourcePageUri, extraData);
        }

        public static bool Navigate(object content)
        {
            return Frame.NavigationService.Content == content || Frame.Navigate(content);
        }

        public static void Refresh()
        {
            // Does nothing while Frame is unset, and otherwise runs the refresh on the UI thread.
            if (Frame != null) DispatcherHelper.CheckBeginInvokeOnUI(() => Frame.Refresh());
        }
    }
}
