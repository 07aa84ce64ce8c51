/*
 * Base for an application wrapper that keeps the app definition, an error state and a process task
 * of type X. The constructor validates the definition and, if it is valid, creates and configures
 * the process task, which takes the execution dir and file from the derived class. Errors set
 * through SetError drive HasErrors and HasWarnings, and Dispose releases the process task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Shared;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.License;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB;
using Shared.DB.Enums;
using GARDENOR.Shared.Messages;
using Shared.Extensions;
using Shared.AppStatus;

namespace GARDENOR.Shared.DApp.Generic.App
{
    public abstract class GTAbstractDApp<A, D, X, P, S, M, Lc, Ac> : IDisposable, IGTApp<P,S,M,Lc,Ac>
        where A : IGTApp<P, S, M,Lc, Ac>
        where D : IGTAppDefinition
        where X : GTGenericProcessTask<A, P, S, M,Lc,Ac>
        where P : IGTProjectConfiguration
        where S : GTSystemConfiguration
        where M : GTAppViewModel
        where Lc : GTAbstractLicenseContext
        where Ac : GTAbstractActivatorContext
    {
        protected GTErrorObject ErrorObject;

        /// <summary>
        /// Stays null when the definition is the default value, since construction then stops
        /// early.
        /// </summary>
        protected X Process;

        public string ResolveSetting(string setting)
        {
            try
            {
                return Process.ResolveSetting(setting);
            }
            catch
            {
                // Any failure, including a null Process, returns the input unchanged.
                return setting;
            }
        }

        public D AppDefinition { get; }

        public bool Borrow { get; set; }

        protected GTAbstractDApp(D appDefinition)
        {
            AppDefinition = appDefinition;

            // A default definition skips validation and process setup; GetRelease still answers
            // with an empty string in that case.
            if (EqualityComparer<D>.Default.Equals(appDefinition, default)) return;

            if (appDefinition.HasErrors())
                throw new GTValidationException("ERR-7", "No valid application found.", GTErrorObject.GTSeverity.Error);

            // Calls the abstract GetExecutionDir and GetExecutionFile from the base constructor,
            // so the overrides run before the derived constructor body and must not rely on state
            // that body sets.
            ConfigureProcess();
        }

        public IGTAppDefinition GetAppDefinition()
        {
            return AppDefinition;
        }

        public GTProjectGroup GetAutoGroup()
        {
            return AppDefinition.GetAutoGroup();
        }

        public long GetComparableVersion()
        {
            return AppDefinition.GetComparableVersion();
        }

        public string GetRelease()
        {
            return AppDefinition?.GetRelease() ?? string.Empty;
        }

        public string GetVersion()
        {
            return AppDefinition.GetVersion();
        }

        public void SetError(GTErrorObject error)
        {
            ErrorObject = error;
        }

        public bool HasErrors()
        {
            // Only severities above Warning count. Null, NoError and Warning all return false.
            return ErrorObject != null && ErrorObject.Severity != GTErrorObject.GTSeverity.NoError &&
                   ErrorObject.Severity != GTErrorObject.GTSeverity.Warning;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the process task; there is no finalizer.
            if (disposing) Process?.Dispose();
        }

        public GTErrorObject GetError()
        {
            return ErrorObject;
        }

        public bool HasWarnings()
        {
            // A null error gives false, just like any severity other than Warning.
            return ErrorObject?.Severity == GTErrorObject.GTSeverity.Warning;
        }

        public abstract string GetExecutionDir();
        public abstract string GetExecutionFile();

        public abstract void OnAfterStart(IGTProject<P, S, M,Lc, Ac> prj);
        public abstract void OnBeforeStart(IGTProject<P, S, M,Lc, Ac> prj);
        public abstract void OnStart(IGTProject<P, S, M,Lc, Ac> prj);
        public abstract void OnValidate(IGTProject<P, S, M,Lc, Ac> prj);

        private void ConfigureProcess()
        {
            // Needs a public parameterless constructor on X; the generic constraints do not demand
            // one, so a missing one fails only at run time.
            Process = Activator.CreateInstance<X>();
            // In Admin state the task is pointed at "test.bat" in the temp folder instead of the
            // app's own executable.
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                Process.Configure(Path.GetTempPath(), "test.bat");
            else
                Process.Configure(GetExecutionDir(), GetExecutionFile());
        }
    }
}
