/*
 * Same as GTToolkitFileSystemSyncher, except that the source handler is
 * GTFileTreeGeneratorHandler; the destination stays GTFileSystemHandler. It covers the apps folder
 * under CreoSyncRunning, and CheckRequirements disables syncing while an xtop process is running.
 */
using System.Diagnostics;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using Shared.AppStatus;
using Shared.Messages;

namespace GARDENOR.Sync
{
    internal class GTToolkitFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        private const string FolderToWatch = "apps";
        public GTToolkitFileTreeSyncher() : base("Toolkit Syncher", GTAppStates.CreoSyncRunning)
        {
        }

        /// <summary>
        /// Computes source\apps and destination\apps from the current roots, searches them
        /// explicitly, then stores them as the handlers' new roots. FindDifferences is then called
        /// with the first flag true.
        /// </summary>
        protected override void CheckFilesToCopy()
        {
            var source=Path.Combine(SyncWorker.SourceFileHandler.Source,FolderToWatch);
            var destination=Path.Combine(SyncWorker.DestinationFileHandler.Destination,FolderToWatch);
            SearchExplicitFolderRecursive(source,destination);
            SyncWorker.DestinationFileHandler.Destination = destination;
            SyncWorker.SourceFileHandler.Source = source;
            FindDifferences(true, false);
        }

        /// <summary>
        /// If base checks pass and no xtop process exists, it removes XtopFound and returns.
        /// Otherwise it sets Disabled and adds XtopFound. Disabled is never reset to false here,
        /// and exceptions are swallowed without changing state.
        /// </summary>
        protected override void CheckRequirements()
        {
            base.CheckRequirements();
            try
            {
                if (Process.GetProcessesByName("xtop").Length == 0)
                {
                    Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.XtopFound));
                    return;
                }

                Logger.Info("Creo is running disable sync of toolkit applications.");
                Disabled = true;
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.XtopFound));
            }
            catch
            {
                // ignored
            }
        }
    }
}
