/*
 * Fills unset settings from a system environment and converts database entities and DTOs into
 * compact group, group-entry and project DTOs. MergeSystemEnvs walks the read-write properties of
 * one environment by reflection and lets SetProperty decide, by value type, whether the target's
 * current value counts as unset. MergeWithSysEnv does the same for a Creo project field by field,
 * partly through MergeSutSettings and MergeTxtSettings. Each entity overload of the converters
 * maps the entity to its DTO through GTGlobals.Mapper and hands it to the DTO overload, which
 * builds the result directly. Both merges change the target they were given and return it.
 */
using System;
using System.Linq;

#region Using Directives

using System.IO;
using System.Reflection;
using Api.Enums.SUT;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using Shared;
using Shared.DB.DTO;
using Shared.DB.Model;
using Shared.Enums.SUT;
using Shared.Extensions;

#endregion

namespace GARDENOR.Shared.DB
{
    public static class GTMappingExtensions
    {
        /// <summary>
        /// Copies source values into the target only where the target's value counts as unset, so
        /// values already set on the target win. Null source values are skipped before SetProperty
        /// is reached, so a null never clears the target. Example: an int property holding 0 on the
        /// target and 5 on the source ends as 5, while a target value of 3 stays 3.
        /// </summary>
        public static GTTblSystemEnvDto MergeSystemEnvs(this GTTblSystemEnvDto target, GTTblSystemEnvDto source)
        {
            var type = typeof(GTTblSystemEnvDto);
            // Only properties with both a getter and a setter are visited; read-only or write-only
            // ones are left alone.
            var properties = type.GetProperties().Where(prop => prop.CanRead && prop.CanWrite);
            foreach (var prop in properties)
            {
                var value = prop.GetValue(source);
                if (value == null) continue;

                SetProperty(target, prop, value);
            }

            return target;
        }

        /// <summary>
        /// Gives the project the environment's value for each listed field the project leaves
        /// unset, and keeps the project's own value otherwise. What counts as unset depends on the
        /// field: an empty string, a numeric value of 0, GTYesNo.Inherit, or, for the two borrow
        /// durations, anything not above 0.
        /// </summary>
        public static GTCreoProjectDto MergeWithSysEnv(this GTCreoProjectDto target, GTTblSystemEnvDto source)
        {
            if (source == null) return target;

            target.TbxSearchMode = (int)target.TbxSearchMode == 0 ? source.TbxSearchMode : target.TbxSearchMode;
            target.CreoAgentHome = target.CreoAgentHome.IsEmpty() ? source.CreoAgentHome : target.CreoAgentHome;
            target.PtcWfCache = target.PtcWfCache.IsEmpty() ? source.PtcWfCache : target.PtcWfCache;
            target.PtcWfRoot = target.PtcWfRoot.IsEmpty() ? source.PtcWfRoot : target.PtcWfRoot;
            target.TxtProeDir = target.TxtProeDir.IsEmpty() ? source.ProeDir : target.TxtProeDir;
            // A language id of "0" is treated as unset, just like an empty one.
            target.TxtLangId = target.TxtLangId.IsEmpty() || target.TxtLangId == "0" ? source.Lang : target.TxtLangId;
            MergeSutSettings(target, source);
            target.TbxAdmin = target.TbxAdmin == GTYesNo.Inherit ? source.TbxAdmin : target.TbxAdmin;
            target.TbxConfig = target.TbxConfig.IsEmpty() ? source.TbxConfig : target.TbxConfig;
            target.SyncBeforeProjectStart = target.SyncBeforeProjectStart == GTYesNo.Inherit ? source.SyncBeforeProjectStart : target.SyncBeforeProjectStart;
            target.MaxLicBorrowDuration = target.MaxLicBorrowDuration > 0 ? target.MaxLicBorrowDuration : source.MaxLicBorrowDuration;
            target.PtcDefaultLicServerBehavior = (int)target.PtcDefaultLicServerBehavior == 0 ? source.PtcDefaultLicServerBehavior : target.PtcDefaultLicServerBehavior;
            // Only a null or 0 server id takes the environment's server; any other id, including a
            // negative one, is kept.
            target.PtcDefaultLicServer = target.PtcDefaultLicServer == null || target.PtcDefaultLicServer == 0 ? source.PtcDefaultLicServer : target.PtcDefaultLicServer;
            target.DefaultLicBorrowDuration = target.DefaultLicBorrowDuration > 0 ? target.DefaultLicBorrowDuration : source.DefaultLicBorrowDuration;

            // A nonzero project language is kept; otherwise the environment's Lang string is
            // parsed as an int and cast to GTCreoLangId. Example: project language 0 and Lang "3"
            // give language 3. Any exception in this step, such as from a null or non-numeric
            // Lang, sets GTCreoLangId.System instead.
            try
            {
                target.SetCreoLang((GTCreoLangId)((int)target.GetCreoLang() != 0 ? (int)target.GetCreoLang() : int.Parse(source.Lang)));
            }
            catch
            {
                target.SetCreoLang(GTCreoLangId.System);
            }

            // Runs last, so the TXT fields see the values that the steps above have already filled
            // in.
            MergeTxtSettings(target, source);
            return target;
        }

        /// <summary>
        /// Fills the SUT fields with the same keep-unless-unset rule as MergeWithSysEnv.
        /// </summary>
        private static void MergeSutSettings(GTCreoProjectDto target, GTTblSystemEnvDto source)
        {
            target.SutAutoReg = target.SutAutoReg == GTYesNo.Inherit ? source.SutAutoReg : target.SutAutoReg;
            target.SutAutoRen = target.SutAutoRen == GTYesNo.Inherit ? source.SutAutoRen : target.SutAutoRen;
            target.SutDtoolsUserDir = target.SutDtoolsUserDir.IsEmpty() ? source.SutDtoolsUserDir : target.SutDtoolsUserDir;
            // The environment uses a sync type while the project uses yes/no. No maps to No, and
            // any other sync type maps to Yes.
            var syncProekeys = source.SutSyncProekeys == GTPsfSyncType.No ? GTYesNo.No : GTYesNo.Yes;
            target.SutSyncProekeys = target.SutSyncProekeys == GTYesNo.Inherit ? syncProekeys : target.SutSyncProekeys;
            target.SutWcContext = target.SutWcContext.IsEmpty() ? source.SutWcContext : target.SutWcContext;
            target.SutWcContextType = (int)target.SutWcContextType == 0 ? source.SutWcContextType : target.SutWcContextType;
            target.SutWcSetOnline = target.SutWcSetOnline == GTYesNo.Inherit ? source.SutWcSetOnline : target.SutWcSetOnline;
            target.SutWcSrvName = target.SutWcSrvName.IsEmpty() ? source.SutWcSrvName : target.SutWcSrvName;
            target.SutWcSrvUrl = target.SutWcSrvUrl.IsEmpty() ? source.SutWcSrvUrl : target.SutWcSrvUrl;
            target.SutWcWs = target.SutWcWs.IsEmpty() ? source.SutWcWs : target.SutWcWs;
        }

        private static void MergeTxtSettings(GTCreoProjectDto target, GTTblSystemEnvDto source)
        {
            target.TxtLangId = target.TxtLangId.IsEmpty() ? source.Lang : target.TxtLangId;
            target.TxtProeKey = target.TxtProeKey.IsEmpty() ? source.ProeStdKey : target.TxtProeKey;
            target.TxtProeDir = target.TxtProeDir.IsEmpty() ? source.ProeDir : target.TxtProeDir;
            target.TxtProeUserDir = target.TxtProeUserDir.IsEmpty() ? source.ProeUserDir : target.TxtProeUserDir;
            target.TxtSutData = target.TxtSutData.IsEmpty() ? source.SutData : target.TxtSutData;
            target.TxtToolboxConfigFileName = target.TxtToolboxConfigFileName.IsEmpty() ? source.TbxConfig : target.TxtToolboxConfigFileName;
        }

        /// <summary>
        /// Decides whether one non-null source value replaces the target's current value, choosing
        /// the test by the runtime type of the source value. Each branch returns, so a value meets
        /// only the first test that matches its type.
        /// </summary>
        private static void SetProperty(GTTblSystemEnvDto target, PropertyInfo prop, object value)
        {
            // Yes/no and sync-type values replace the target only when its current value, read as
            // an int, is 2.
            if (value is GTYesNo || value is GTPsfSyncType)
            {
                var value1 = prop.GetValue(target);
                if (value1 != null) if ((int)value1 == 2) prop.SetValue(target, value);
                return;
            }

            // These enums count as unset when the target's value is 0.
            if (value is GTConfigFileLocation || value is RenneLioFileLocation || value is GTSutWcContextType || value is GTTbxSearchMode || value is GTPtcLicServerBehavior || value is GTPtcBackupLicServerBehavior)
            {
                var value1 = prop.GetValue(target);
                if (value1 != null) if ((int)value1 == 0) prop.SetValue(target, value);
                return;
            }

            // GTDisplayProjects counts as unset at -1.
            if (value is GTDisplayProjects)
            {
                var value1 = prop.GetValue(target);
                if (value1 != null) if ((int)value1 == -1) prop.SetValue(target, value);
                return;
            }

            // GTSyncCronType counts as unset at 4.
            if (value is GTSyncCronType)
            {
                var value1 = prop.GetValue(target);
                if (value1 != null) if ((int)value1 == 4) prop.SetValue(target, value);
                return;
            }

            if (value is string)
            {
                var value1 = prop.GetValue(target) as string;
                if (value1.IsEmpty()) prop.SetValue(target, value);
                return;
            }

            // A boxed long? is a boxed long, so this branch matches the property named
            // PtcDefaultLicServer whether it is long or long?. Long properties with other names
            // fall through to the last line and are always overwritten.
            if (value is long? && prop.Name == "PtcDefaultLicServer")
            {
                var value1 = prop.GetValue(target) as long?;
                if (value1 == null || value1 <= 0) prop.SetValue(target, value);
                return;
            }

            // This branch matches int and int? properties alike. Target values of null, 0 or less
            // are replaced, so 0 on the target and 5 on the source give 5, while 3 stays 3.
            if (value is int?)
            {
                var value1 = prop.GetValue(target) as int?;
                if (value1 == null || value1 <= 0) prop.SetValue(target, value);
                return;
            }

            // Any other type, such as bool, always takes the source value.
            prop.SetValue(target, value);
        }

        /// <summary>
        /// The last argument carries a unit type only for units and is empty for the other group
        /// kinds.
        /// </summary>
        public static GTSimpleGroupDto ToSimpleGroup(this GTTblUserGroupDto g)
        {
            if (g == null) throw new ArgumentNullException("g");
            return new GTSimpleGroupDto(g.TxtUserGroupName, g.TxtComment, g.BlnLocked, g.IntSystemEnvId, g.IntUserGroupId, GTGroupType.User, string.Empty);
        }

        public static GTSimpleGroupDto ToSimpleGroup(this GTUnitDto g)
        {
            // Casting to object makes this a plain reference check that skips any == operator
            // GTUnitDto may define.
            if ((object)g == null) throw new ArgumentNullException("g");
            return new GTSimpleGroupDto(g.TxtUnitName, g.TxtComment, g.BlnLocked, g.IntSysEnvId, g.IntId, GTGroupType.Unit, g.UnitTyp);
        }

        public static GTSimpleGroupDto ToSimpleGroup(this GTTblUserGroup g)
        {
            if (g == null) throw new ArgumentNullException("g");
            // Entity overloads map to the matching DTO and reuse the DTO overload, so an entity
            // and its DTO give the same summary.
            return GTGlobals.Mapper.Map<GTTblUserGroupDto>(g).ToSimpleGroup();
        }

        public static GTSimpleGroupDto ToSimpleGroup(this GTTblProjectGroupDto g)
        {
            if (g == null) throw new ArgumentNullException("g");
            // Project groups pass -1 where the other group kinds pass their system environment id.
            return new GTSimpleGroupDto(g.TxtProjectGroupName, g.TxtComment, g.BlnLocked, -1, g.IntProjectGroupId, GTGroupType.Project, string.Empty);
        }

        public static GTSimpleGroupDto ToSimpleGroup(this GTTblProjectGroup g)
        {
            if (g == null) throw new ArgumentNullException("g");
            return GTGlobals.Mapper.Map<GTTblProjectGroupDto>(g).ToSimpleGroup();
        }

        public static GTSimpleGroupDto ToSimpleGroup(this GTTblComputergroupDto g)
        {
            if (g == null) throw new ArgumentNullException("g");
            return new GTSimpleGroupDto(g.TxtComputerGroupName, g.TxtComment, g.BlnLocked, g.IntSystemEnvId, g.IntComputerGroupId, GTGroupType.Computer, string.Empty);
        }

        public static GTSimpleGroupDto ToSimpleGroup(this GTTblComputerGroup g)
        {
            if (g == null) throw new ArgumentNullException("g");
            return GTGlobals.Mapper.Map<GTTblComputergroupDto>(g).ToSimpleGroup();
        }

        public static GTSimpleGroupEntryDto ToSimpleGroupEntry(this GTTblComputerDto g, string groupName, long id = -1)
        {
            if (g == null) throw new ArgumentNullException("g");
            // Computers have no alias or e-mail, so those slots are empty strings and the admin
            // flag is false. The optional id, -1 by default, is passed on together with groupName.
            return new GTSimpleGroupEntryDto(g.TxtComputerName, "", "", "", g.TxtComment, "", g.BlnLocked, false, GTGroupType.Computer, g.IntComputerId, id, groupName);
        }

        public static GTSimpleGroupEntryDto ToSimpleGroupEntry(this GTTblComputer g, string groupName, long id = -1)
        {
            if (g == null) throw new ArgumentNullException("g");
            return GTGlobals.Mapper.Map<GTTblComputerDto>(g).ToSimpleGroupEntry(groupName, id);
        }

        public static GTSimpleGroupEntryDto ToSimpleGroupEntry(this GTTblUserDto g, string groupName, long id = -1)
        {
            if (g == null) throw new ArgumentNullException("g");
            return new GTSimpleGroupEntryDto(g.TxtUserName, g.TxtSutAlias, g.TxtSutAliasShort, g.TxtSutAliasLong, g.TxtComment, g.TxtEmail, g.BlnLocked, g.GardenorAdmin, GTGroupType.User, g.IntUserId, id, groupName);
        }

        public static GTSimpleGroupEntryDto ToSimpleGroupEntry(this GTTblUser g, string groupName, long id = -1)
        {
            if (g == null) throw new ArgumentNullException("g");
            return GTGlobals.Mapper.Map<GTTblUserDto>(g).ToSimpleGroupEntry(groupName, id);
        }

        public static GTSimpleProjectDto ToSimpleProject(this GTCreoProjectDto g, string groupName, long id = -1)
        {
            if (g == null) throw new ArgumentNullException("g");
            return new GTSimpleProjectDto(g.TxtApplProiName, g.TxtComment, g.BlnLocked, g.BlnUseGroups, GTProjectType.Creo, g.IntProjectId, id, groupName);
        }

        public static GTSimpleProjectDto ToSimpleProject(this GTFreeStyleProjectDto g, string groupName, long id = -1)
        {
            if (g == null) throw new ArgumentNullException("g");
            return new GTSimpleProjectDto(g.ProjectName, g.Comment, g.Locked, g.UseProjectGroup, GTProjectType.FreeStyle, g.IntId, id, groupName);
        }

        public static GTSimpleProjectDto ToSimpleProject(this GTTblProject g, string groupName, long id = -1)
        {
            if (g == null) throw new ArgumentNullException("g");
            // The entity is always mapped to GTCreoProjectDto, so this overload always yields
            // GTProjectType.Creo.
            return GTGlobals.Mapper.Map<GTCreoProjectDto>(g).ToSimpleProject(groupName, id);
        }

        /// <summary>
        /// Returns the Wildfire .wf folder under the roaming application data folder, or the same
        /// subpath under the temp folder if building the first path throws.
        /// </summary>
        private static string GetInAppDataDir()
        {
            try
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PTC",
                "ProENGINEER", "Wildfire", ".wf");
            }
            catch (Exception ex)
            {
                Logger.Warn("Error during calculating AppData dir, fall back to temp!");
                Logger.Debug(ex, "Error during calculating AppData dir, fall back to temp!");
                return Path.Combine(Path.GetTempPath(), "PTC", "ProENGINEER", "Wildfire", ".wf");
            }
        }
        /// <summary>
        /// NLog logger named after this class.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
