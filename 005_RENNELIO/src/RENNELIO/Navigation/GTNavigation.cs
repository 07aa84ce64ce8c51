/*
 * Static wrapper around the single navigation Frame; every method except Refresh expects Frame to
 * be set, which MainWindow does when it initializes.
 */
using System;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;

namespace RENNELIO.Navigation
{
    /// <summary>
    /// Class for keeping calls to the internal <see cref="Frame" /> instance in only
    /// one place.
    /// </summary>
    public static class GTNavigation
    {
        public static Frame Frame { get; set; }

        public static void GoBack()
        {
            if (Frame.CanGoBack)
                Frame.GoBack();
        }

        public static bool Navigate(Uri sourcePageUri, object extraData = null)
        {
            // Returns true without navigating when the frame already shows that URI, so repeated
            // menu clicks add no history entry.
            return Frame.CurrentSource == sourcePageUri || Frame.Navigate(sourcePageUri, extraData);
        }

        public static bool Navigate(object content)
        {
            return Frame.NavigationService.Content == content || Frame.Navigate(content);
        }

        public static void Refresh()
        {
            if (Frame == null) return;
            DispatcherHelper.CheckBeginInvokeOnUI(() => { Frame.Refresh(); });
        }
    }
}
