/*
 * Static navigation helpers for one shared Frame, which must be assigned before use; going back
 * and navigating first clear keyboard focus.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Threading;

namespace Shared.Navigation
{
    public static class GTNavigation
    {
        public static Frame Frame { get; set; }

        public static void GoBack()
        {
            Keyboard.ClearFocus();
            if (Frame.CanGoBack)
                Frame.GoBack();
        }

        public static bool Navigate(Uri sourcePageUri, object extraData = null)
        {
            Keyboard.ClearFocus();
            // Runs two forced, blocking, compacting full collections, each followed by a wait for
            // finalizers, so objects released by finalizers in the first pass can be collected in
            // the second.
            GC.Collect(2, GCCollectionMode.Forced, true);
            GC.WaitForPendingFinalizers();
            GC.Collect(2, GCCollectionMode.Forced, true);
            GC.WaitForPendingFinalizers();
            return Frame.CurrentSource == sourcePageUri || Frame.Navigate(sourcePageUri, extraData);
        }

        public static bool Navigate(object content)
        {
            Keyboard.ClearFocus();
            // The == on object compares references, so a distinct but equal content object still
            // navigates.
            return Frame.NavigationService.Content == content || Frame.Navigate(content);
        }

        public static void Refresh()
        {
            if (Frame != null) DispatcherHelper.CheckBeginInvokeOnUI(() => Frame.Refresh());
        }
    }
}
