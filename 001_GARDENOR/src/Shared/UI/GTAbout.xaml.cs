/*
 * Code-behind of the about view. The constructor shows the product and file versions of the
 * executing assembly; ShowBrowser loads the about help page into a new WebBrowser after a delay;
 * Close sends a GTShowFlyout message for the top flyout position.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Shared.Messages;
using Shared.Util;

namespace Shared.UI
{
    /// <summary>
    /// Shows the application name, the version and the about page
    /// </summary>
    public partial class GTAbout
    {
        public GTAbout()
        {
            InitializeComponent();
            var assembly = Assembly.GetExecutingAssembly();
            var versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            var fileVersion = versionInfo.FileVersion;
            var productVersion = versionInfo.ProductVersion;
            ApplName.Text = "GENIUS TOOLS Starter " + productVersion;
            Version.Text = "Version " + fileVersion;
        }

        public void ShowBrowser()
        {
            // A new thread waits 500 ms and then builds the browser on the UI thread, so
            // ShowBrowser returns at once and each call puts a fresh browser in place of the
            // previous content.
            new Thread(() =>
            {
                Thread.Sleep(500);
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    var browser = new System.Windows.Controls.WebBrowser();
                    WebBrowser.Content = browser;
                    browser.Navigate(new Uri(GTAppUtil.GetHelpFile("about.html")));
                });
            }).Start();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null, null));
        }
    }
}
