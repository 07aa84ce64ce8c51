/*
 * Wraps one shared, cancellable BackgroundWorker behind an eagerly created singleton and, on
 * cancel, asks the app to reload the current database unless certain app states are active.
 */
using System;
using System.ComponentModel;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using Shared.AppStatus;
using Shared.Messages;
using GARDENOR.Shared.DB;

namespace GARDENOR.Shared.UI
{
   internal sealed class GTProgressBarHandler : IDisposable
   {
      private GTProgressBarHandler()
      {
         _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
      }

      public void Dispose()
      {
         _worker.Dispose();
      }

      /// <summary>
      /// CancelAsync only requests cancellation, so the reload below can be sent while the worker's
      /// code is still running.
      /// </summary>
      public void DoCancel()
      {
         GetWorker().CancelAsync();

         if (!GTGlobals.AppStatus.Contains(GTAppStates.Validation))
            SendReloadProject();
      }

      public static GTProgressBarHandler GetInstance() { return Instance; }

      internal BackgroundWorker GetWorker()
      {
         return _worker;
      }

      private static void SendReloadProject()
      {
         // Skipped in Admin or ProjectSyncerOnly state; otherwise re-announces the current
         // database by its directory and file name.
         if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin) && !GTGlobals.AppStatus.Contains(GTAppStates.ProjectSyncerOnly))
            Messenger.Default.Send(new GTDbSelectedMessage(Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath), Path.GetFileName(GTDataBase.GetInstance().DatabasePath),0));
      }

      private readonly BackgroundWorker _worker;

      private static readonly GTProgressBarHandler Instance = new GTProgressBarHandler();
   }
}
