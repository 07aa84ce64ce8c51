/*
 * Starts the WPF application: on startup it initializes the UI dispatcher, adds a process-wide
 * unhandled-exception handler, picks the language from the command line and saved config, creates
 * the theme manager held in GTGlobals, and registers a messenger handler that ends the process on
 * a GTShutdownMessage. GTGlobals keeps the shared config and theme switcher as static state.
 * Unhandled exceptions are appended with their inner-exception chain to an error log, after which
 * the process exits with code -100.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RENNELIO.Config;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.Themes;
using RENNELIO.UI;
using RENNELIO.ViewModel;

namespace RENNELIO
{
    public class GTGlobals
    {
        /// <summary>
        /// Created lazily on first read of Config, so language code can read settings before Init
        /// runs.
        /// </summary>
        private static GTConfig _config;

        protected GTGlobals() { }

        public static GTConfig Config => _config ?? (_config = new GTConfig());
        public static GTThemeSwitcher ThemeManager { get; private set; }

        internal static void Init(string blueThemeXml, string lightThemeXml, string darkThemeXml)
        {
            ThemeManager = new GTThemeSwitcher(blueThemeXml, lightThemeXml, darkThemeXml);
        }
    }

    public partial class App : Application
    {
        private const string BlueThemeXml = @"pack://application:,,,/cyrevo;component/Themes/BlueMahTheme.xaml";
        private const string LightThemeXml = @"pack://application:,,,/cyrevo;component/Themes/LightThemeXml.xaml";
        private const string DarkThemeXml = @"pack://application:,,,/cyrevo;component/Themes/DarkThemeXml.xaml";

        protected override void OnStartup(StartupEventArgs e)
        {
            // Must run before any code uses DispatcherHelper to marshal work to the UI thread,
            // such as GTNavigation.Refresh.
            DispatcherHelper.Initialize();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            InitLanguage(null, e);
            GTLangUtil.SetDefaultLanguage();
            // Init must come before SetDefaultTheme, since ThemeManager is null until it is
            // assigned here.
            GTGlobals.Init(BlueThemeXml, LightThemeXml, DarkThemeXml);
            GTGlobals.ThemeManager.SetDefaultTheme();
            Messenger.Default.Register<GTShutdownMessage>(this, CloseApplication);
            base.OnStartup(e);
        }

        private void InitLanguage(object sender, StartupEventArgs e)
        {
            // Each argument overwrites the previous choice, so only the last one counts: arguments
            // "x de" give german, "de x" give usascii; with no arguments lang is left unchanged.
            for (int i = 0; i < e.Args.Length; ++i)
            {
                if (e.Args[i] == "de")
                    GTStartPage.lang = "german";
                else
                    GTStartPage.lang = "usascii";
            }
        }

        private static void CloseApplication(GTShutdownMessage obj)
        {
            // Sent before exiting so registered handlers can react; Exit(0) then ends the process
            // without returning.
            Messenger.Default.Send(new GTPreShutdownMessage());
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Printout Errors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            PrintExceptionToFile((Exception)e.ExceptionObject);
            MessageBox.Show(e.ToString());
        }

        /// <summary>
        /// Print all Errors to Logfile
        /// </summary>
        /// <param name="ex"></param>
        private static void PrintExceptionToFile(Exception ex)
        {
            string logFile = Path.Combine(cyrevo.GTLog.LogPath, "LANTAVEX_ERROR.log");
            cyrevo.GTLog.Logger("#####ERROR: " + logFile);
            using (var writer = new StreamWriter(logFile, true))
            {
                writer.WriteLine("-----------------------------------------------------------------------------");
                writer.WriteLine("Date : " + DateTime.Now.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine();

                while (ex != null)
                {
                    writer.WriteLine(ex.GetType().FullName);
                    writer.WriteLine("Message : " + ex.Message);
                    writer.WriteLine("StackTrace : " + ex.StackTrace);
                    ex = ex.InnerException;
                }
            }
            Environment.Exit(-100);
        }
    }
}
