/*
 * Describes one installed application of a given GTCreoAppId and hands almost every path, version
 * and language question to its strategy. The constructor binds the strategy back to this object,
 * so the strategy reads the settable properties below, which registry reading or InitByPath fill
 * by reflection. AppId, Exe, LicenseKey and Strategy are get-only and fixed by the constructor.
 */
using Api.DApp.Creo;
using Api.Enums.SUT;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Generic;
using Shared.AppStatus;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace GARDENOR.Core.DApp.Creo
{
    public abstract class GTGenericCreoAppDefinition : GTAbstractDefinition, IGTCreoDefinition
    {

        #region Properties

        public abstract string BorrowBat { get; }

        public GTCreoAppId AppId { get; }

        public string CommonFilesLocation { get; set; }

        public abstract string LicVersion { get; }

        protected int ComparableVersion { get; }

        public string Datecode { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Get-only, so reflection cannot fill it: a registry value named Exe would make
        /// SetProperty throw.
        /// </summary>
        public string Exe { get; }

        public string InstallDir { get; set; }

        public string InstallLocation { get; set; }

        public string InstallSource { get; set; }

        public string InstallTime { get; set; }

        public string LicenseKey { get; }

        public string QualityAgentOptIn { get; set; }

        public string RegUse1To250 { get; set; }

        public string Shipcode { get; set; }

        public IGTCreoStrategy Strategy { get; }
        #endregion

        #region ConstructorDestructor

        /// <param name="releaseString">The release string received from the Registry.</param>
        /// <param name="comparableVersion">The version used for comparison.</param>
        protected GTGenericCreoAppDefinition(IGTCreoStrategy strategy, GTCreoAppId appId, string releaseString, int comparableVersion)
                : base(GTAppStates.CreoSyncRunning)
        {
            // The strategy is bound first so that its later calls see this definition. LicenseKey
            // comes last because GetLicenseKey switches on AppId, which must be set by then; an
            // app id that DefineAutoGroupPos does not know makes construction throw.
            Strategy = strategy;
            strategy.SetDefinition(this);

            AppId = appId;
            AutoGroup = new GTProjectGroup(appId.GetStringAttribute(),
                                           DefineAutoGroupPos(appId), true,
                                           new GTCreoProjectCreator(),
                                           GTGroupType.Project);
            Name = appId.GetStringAttribute();
            SoftwareType = appId.GetApplicationTypeAttribute();
            Exe = appId.GetExecAttribute();

            Release = releaseString;
            ComparableVersion = comparableVersion;

            LicenseKey = GetLicenseKey();
        }

        #endregion

        #region Functions

        public override IEnumerable<IGTAppDefinition> FindAll()
        {
            return Strategy.ReadRegistry();
        }

        /// <summary>
        /// Release and version comparison return the same strategy value; the shown strategies base
        /// it on Release (newer) or Shipcode (older).
        /// </summary>
        public override long GetComparableRelease()
        {
            return Strategy.GetComparableVersion();
        }

        public override long GetComparableVersion()
        {
            return Strategy.GetComparableVersion();
        }

        public string GetExecFile()
        {
            return Strategy.GetExecFile();
        }

        public string GetRelease()
        {
            return Strategy.GetRelease();
        }

        public string GetVersion()
        {
            return Strategy.GetVersion();
        }

        public List<GTCreoLangId> GetAllLang()
        {
            return Strategy.GetAllLangs();
        }

        public string GetCommonsDirRelative()
        {
            return Strategy.GetCommonsDirRelative();
        }

        public string GetCreoStartString(string psf, bool borrow)
        {
            return Strategy.GetCreoStartString(psf, borrow);
        }

        public string GetExecutionDir()
        {
            return Strategy.GetExecutionDir();
        }

        public string GetInstallDir()
        {
            return Strategy.GetInstallDir();
        }

        public List<GTCreoLangId> GetInstalledLang()
        {
            return Strategy.GetInstalledLangs();
        }

        public string GetProeRelease()
        {
            return Strategy.GetProeRelease();
        }

        public string GetProgramDataPluginFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                                 "PTC",
                                 "Creo" + Release.Substring(0, 1),
                                 "Plugins");
        }

        public string GetPsfFile(string psf)
        {
            return Strategy.GetPsfFile(psf);
        }

        public string GetTextDir()
        {
            return Strategy.GetTextDir();
        }

        public void InitByPath(string path)
        {
            Strategy.SetByPath(path);
        }

        public string LicResFile()
        {
            try
            {
                // A null CommonFilesLocation makes Path.Combine throw, which becomes an empty
                // string.
                return Path.Combine(CommonFilesLocation, "text", "licensing", "license.res");
            }
            catch
            {
                return string.Empty;
            }
        }

        public string VersionForValidation()
        {
            try
            {
                return Shipcode.IsEmpty()
                        ? "creo" + Release.Replace('.', '_')
                        : GetProeRelease() + "_" + Shipcode;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Sort position of the project group for each of the five known app ids; any other value
        /// throws, which aborts the constructor.
        /// </summary>
        private static int DefineAutoGroupPos(GTCreoAppId appId)
        {
            return appId switch
            {
                GTCreoAppId.Parametric => GTProjectGrouping.Parametric.GetDefaultSortPos(),
                GTCreoAppId.Direct => GTProjectGrouping.Direct.GetDefaultSortPos(),
                GTCreoAppId.Simulate => GTProjectGrouping.Simulate.GetDefaultSortPos(),
                GTCreoAppId.Layout => GTProjectGrouping.Layout.GetDefaultSortPos(),
                GTCreoAppId.OptionsModeler => GTProjectGrouping.OptionsModeler.GetDefaultSortPos(),
                _ => throw new ArgumentOutOfRangeException(nameof(appId), appId, null),
            };
        }

        /// <summary>
        /// License feature name per app id, with "N/A" for any id not listed.
        /// </summary>
        private string GetLicenseKey()
        {
            return AppId switch
            {
                GTCreoAppId.Parametric => "CREOPMA_FEATURE_NAME",
                GTCreoAppId.Direct => "CREODMA_FEATURE_NAME",
                GTCreoAppId.Layout => "CREOLAY_FEATURE_NAME",
                GTCreoAppId.Simulate => "CREOSIM_FEATURE_NAME",
                GTCreoAppId.OptionsModeler => "CREOOPTMOD_FEATURE_NAME",
                _ => "N/A",
            };
        }

        #endregion

    }
}
