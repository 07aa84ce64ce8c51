/*
 * Gathers Creo support code: static helpers for the borrowed-license end date and the data folder,
 * a settings bag for one config-file customization entry, and the Creo license context. The
 * context reports a fixed feature, version and application name and reads the education state from
 * the global app status. InitEducationMode stores a check built from a license entry string; the
 * check passes outside education mode and otherwise only when the entry's leading part holds
 * nothing but known education license names.
 */
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.Lics;
using Shared.Extensions;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARDENOR.Core.DApp.Creo.Builder;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.License;

namespace GARDENOR.Shared.DApp.Creo
{
    public static class GTCreoAppUtil
    {
        public static DateTime? GetBorrowEndDate(IEnumerable<string> features, int version)
        {
            // Passes the features and version through with the license type fixed to PTC.
            return GTGlobals.BorrowedLicHolder.GetBorrowEndDate(features, GTLicType.Ptc, version);
        }

        public static string GetDataFolder()
        {
            // Resolves to a "data" subfolder of the application root directory.
            return Path.Combine(GTAppUtil.GetRootDir(null), "data");
        }
    }


    #region ProEConfigFileCustomizationContext

    public class GTCreoConfigFileCustomizationContext
    {
        #region Properties

        public string AutoActivateBaseLic { get; set; } = string.Empty;

        public string CreoLicDisplayName { get; set; } = string.Empty;

        public bool DefaultSelection { get; set; } = false;

        public string Description { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;
        public bool HasLicenses { get; set; }
        public string IsReadOnlyBaseLic { get; set; } = string.Empty;

        public bool IsDisabled { get; set; }
        public bool IsSelectable { get; set; }

        public string LicString { get; set; } = string.Empty;

        public int Position { get; set; } = int.MaxValue;

        public string RequiresBaseLic { get; set; } = string.Empty;

        public string SelectionName { get; set; } = string.Empty;

        #endregion Properties
    }  

    #endregion ProEConfigFileCustomizationContext


    #region LicenseContext

    public class GTCreoLicenseContext : GTAbstractFlexLicensedContext
    {
        /// <summary>
        /// Education license names; any of them may appear, any number of times, in the part of a
        /// license entry that CheckPsfFile inspects.
        /// </summary>
        private static readonly string[] ValidEduLicenses =
        {
            "PROE_EssentialsMHome",
            "CREOPMA_SchoolSTD1",
            "CREOPMA_SchoolSTD2",
            "CREOPMA_SchoolSTD3",
            "CREOPMA_SchoolSTD4",
            "CREOPMA_SchoolSTD5",
            "CREOPMA_SchoolSTD6",
            "ACADEMIC",
            "PROE_Educ1",
            "PROE_Educ2",
            "PROE_Educ3",
            "PROE_Educ4",
            "PROE_Educ5",
            "PROE_Educ6",
            "CREOPMA_Student3",
            "CREOPMA_Student4",
            "CREOPMA_Student5",
            "CREOPMA_Student6",
            "PROE_DesignEssH"
        };

        public override string GetFeature()
        {
            return "gardenor_creo";
        }

        public override string GetVersion()
        {
            return "8.0";
        }

        public override bool HasEducationLicense()
        {
            return GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Education);
        }

        public override bool IsUnderLicenseControl()
        {
            return true;
        }

        public GTCreoLicenseContext()
        {
            ApplicationName = "gardenor_creo";
        }

        internal void InitEducationMode(string licEntry)
        {
            // Captures licEntry in a closure, so the check runs later against the string given
            // here.
            CheckEducationFunction = () => CheckPsfFile(licEntry);
        }

        private static bool CheckPsfFile(string licEntry)
        {
            // Outside education mode the check passes whatever the entry holds.
            if (!GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Education))
            {
                return true;
            }

            if (licEntry.IsEmpty())
                return false;

            var index = licEntry.IndexOf("(", StringComparison.Ordinal);
            // No "(" (index -1) or a "(" in the first position leaves no name part, so the entry
            // fails.
            if (index <= 0) return false;

            licEntry = licEntry.Substring(0, index).Trim();

            // Removes every occurrence of each listed name as a substring: "PROE_Educ1 ACADEMIC
            // (x)" becomes "PROE_Educ1 ACADEMIC" after the cut and then just a space, while
            // "XPROE_Educ1 (x)" leaves "X".
            licEntry = ValidEduLicenses.Aggregate(licEntry, (current, s) => current.Replace(s, string.Empty));

            // Passes only when HasNumberOrLetter finds nothing in what remains, so the first
            // example passes and the second fails.
            return !licEntry.HasNumberOrLetter();
        }
    }

    #endregion
}
