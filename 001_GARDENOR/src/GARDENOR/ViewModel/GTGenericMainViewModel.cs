/*
 * Shared base for main windows. It keeps a list of menu items whose labels and tooltips are
 * re-translated when the language changes. It also exposes a static command that opens help: the
 * configured HelpUrl with environment variables expanded, or a language-dependent default support
 * page when none is set. If opening fails, the user gets a dialog message and the failure is
 * logged.
 */
using CommonServiceLocator;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using GARDENOR.Shared.DB.DTO;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.ViewModel;
using Shared.ViewModel.MenuItem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Shell;
using DB = GARDENOR.Shared.DB;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.IconPacks;

namespace GARDENOR.ViewModel
{
    public abstract partial class GTGenericMainViewModel : GTAbstractMainViewModel
    {
        #region Public Fields

        /// <summary>
        /// Static, so every main window shares one command instance.
        /// </summary>
        public static GTDelegateCommand
            OpenHelpSystemCmd { get; } = new GTDelegateCommand(OpenHelpSystem);

        #endregion

        #region Protected Fields

        /// <summary>
        /// Starts with room for 8 items and grows as more are added.
        /// </summary>
        protected readonly List<IGTMenuItem> MenuItemList = new List<IGTMenuItem>(8);

        #endregion

        #region Protected Constructors

        protected GTGenericMainViewModel(IDialogCoordinator dialogCoordinator, Visibility menuItemVisibility) : base(
            dialogCoordinator, menuItemVisibility)
        {
        }

        #endregion

        #region Protected Methods

        protected void AddGlobalOptions()
        {
            // Only delegates to AddGeneralOptions.
            AddGeneralOptions();
        }

        protected override void LangChanged(GTLangChangedMessage obj)
        {
            // Items that are not HamburgerMenuItem are skipped, and an empty language key leaves
            // the current text unchanged.
            foreach (var x in MenuItemList)
            {
                var menuItem = x as HamburgerMenuItem;
                if (menuItem == null)
                    continue;
                if (!x.LabelLangKey.IsEmpty())
                    menuItem.Label = GTLangUtil.GetTranslation(x.LabelLangKey);
                if (!x.ToolTipLangKey.IsEmpty())
                    menuItem.ToolTip = GTLangUtil.GetTranslation(x.ToolTipLangKey);
            }
        }
        
        #endregion

        #region Private Methods

        private static string DecideHelpPage()
        {
            // The match is exact apart from case: "DE" picks the German page, but "de-DE" or any
            // other value picks the English one.
            return string.Equals(GTLangUtil.CurrentLang, "de", StringComparison.OrdinalIgnoreCase)
                ? DefaultSupportPageDe
                : DefaultSupportPageEn;
        }

        private static void OpenHelpSystem()
        {
            try
            {
                // Process.Start hands the URL or path to the system's default handler;
                // placeholders such as %NAME% in HelpUrl are expanded first.
                Process.Start(GTGlobals.SystemEnv.HelpUrl.IsEmpty()
                    ? DecideHelpPage()
                    : Environment.ExpandEnvironmentVariables(GTGlobals.SystemEnv.HelpUrl));
            }
            catch (Exception e)
            {
                // The dialog shows the configured HelpUrl, which is empty when the default page
                // was the one that failed.
                Messenger.Default.Send(new GTAskUserMessage("Support not found",
                    "Support not found " + GTGlobals.SystemEnv.HelpUrl, MessageDialogStyle.Affirmative, null, null));
                Logger.Info("Support not found {0}", GTGlobals.SystemEnv.HelpUrl);
                Logger.Debug(e);
            }
        }

        #endregion
    }
}
