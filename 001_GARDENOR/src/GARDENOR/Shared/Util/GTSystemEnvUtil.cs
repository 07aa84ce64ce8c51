/*
 * Builds the session's effective system environment by folding stored environments into the one
 * passed in. The order is the user's environment, then the computer's, then, when AdvancedExt is
 * set, each unit on the current unit path. The environment with id 1 is passed to MergeSystemEnvs
 * last. Unit merging also rebuilds GTGlobals.CurrentUnits from the last-used path, saves that
 * path, and can raise the unit switch dialog or a settings reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight.Messaging;

using Shared.AppStatus;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.Config.Model;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using GARDENOR.Starter.UI.Dialogs;

using NLog;

using Shared.DB.DTO;
using Shared;
using Shared.Messages;

namespace GARDENOR.Shared.Util
{
    public static class GTSystemEnvUtil
    {
        /// <summary>
        /// A PaaDisableSupport value of Inherit or No keeps the support button shown. Any other
        /// value sends GTShowSupport(false).
        /// </summary>
        public static GTTblSystemEnvDto MergeSystemEnvs(GTTblSystemEnvDto mergedSysEnv)
        {
            // merge USER SYSTEM ENV
            mergedSysEnv = MergeUserSystemEnv(mergedSysEnv);
            // merge COMPUTER SYSTEM ENV
            mergedSysEnv = MergeComputerSystemEnvs(mergedSysEnv);
            if (GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt))
            {
                // merge UNIT SYSTEM ENV
                mergedSysEnv = MergeUnitSystemEnvs(mergedSysEnv);
            }

            GTTblSystemEnvDto defaultEnvironment = GTDataBase.GetInstance().GetSystemEnv(1);

            mergedSysEnv.MergeSystemEnvs(defaultEnvironment);

            // send show support button
            Messenger.Default.Send(mergedSysEnv.PaaDisableSupport == GTYesNo.Inherit || mergedSysEnv.PaaDisableSupport == GTYesNo.No ? new GTShowSupport(true) : new GTShowSupport(false));
            return mergedSysEnv;
        }

        /// <summary>
        /// Follows the saved path one level at a time, considering only unlocked children the user
        /// is in a group for. With saved ids [10, 14, 22], root 10 leads to child 14 at level 1,
        /// then 22 at level 2. A missing saved child, or a path shorter than the tree, throws into
        /// the catch of DoMergeUnitsSystemEnv.
        /// </summary>
        private static void CheckChildUnits(GTTreeViewUnitItemDto unit, ICollection<GTTreeViewUnitItemDto> units, IReadOnlyList<long> lastIds, int level)
        {
            var childs = unit.Unit.GetChildren(unit.IntId).Where(x => x.Unit.UserIsInGroup() && x.Unit.BlnLocked != GTYesNo.Yes).ToList();
            if (childs.Count == 0)
            {
                return;
            }

            var child = childs.First(x => x.IntId == lastIds[level]);
            child.Unit.Level = level;
            units.Add(child);
            CheckChildUnits(child, units, lastIds, level + 1);
        }

        /// <summary>
        /// Matches the local machine name exactly ignoring case or by anchored regex. No match or a
        /// bad pattern gives false.
        /// </summary>
        private static bool CheckComputerOfUnits(GTUnitDto u)
        {
            try
            {
                GTDataBase.GetInstance()
                    .GetComputerForUnit(u.IntId).First(x => string.Equals(x.TxtComputerName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) || new System.Text.RegularExpressions.Regex("^" + x.TxtComputerName + "$").Matches(Environment.MachineName).Count > 0);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool CheckLdapQueries(GTUnitDto u)
        {
            var queries = GTDataBase.GetInstance().GetLdapForUnit(u.IntId);
            return queries.Any(s => GTConfigDb.Instance.IsValidLdapGroup(s));
        }

        /// <summary>
        /// A user entry matches by exact name, by IntUserId -1, or by anchored regex against the
        /// local user name.
        /// </summary>
        private static bool CheckUsersOfUnits(GTUnitDto u)
        {
            try
            {
                GTDataBase.GetInstance()
                .GetUsersForUnit(u.IntId)
                .First(x => string.Equals(x.TxtUserName, Environment.UserName, StringComparison.OrdinalIgnoreCase) || x.IntUserId == -1 || new System.Text.RegularExpressions.Regex("^" + x.TxtUserName + "$").Matches(Environment.UserName).Count > 0);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Admins skip unit handling and keep the environment as merged so far. Otherwise the
        /// rebuilt path must hold as many units as CurrentUnits. A different count, or any
        /// exception, clears the current units and then forces the switch dialog or requests a
        /// settings reload.
        /// </summary>
        private static GTTblSystemEnvDto DoMergeUnitsSystemEnv(IReadOnlyCollection<GTTreeViewUnitItemDto> validUnits, GTTblSystemEnvDto mergedSysEnv)
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                return mergedSysEnv;
            }

            var lastUnits = GTConfigDb.Instance.LastUsedUnit().ToList();
            var newCurrentUnits = new List<GTTreeViewUnitItemDto>();
            try
            {
                // The saved level-0 entry names the root. The root must also be a valid, unlocked
                // root unit, or First throws.
                var lastRootId = lastUnits.First(y => y.Level == 0);
                GTTreeViewUnitItemDto rootUnit = validUnits.First(x => x.IntId == lastRootId.UnitId && GTUnitDto.IsRootUnit(x) && x.Unit.BlnLocked != GTYesNo.Yes);
                rootUnit.Unit.Level = 0;
                newCurrentUnits.Add(rootUnit);
                CheckChildUnits(rootUnit, newCurrentUnits, lastUnits.Select(x => x.UnitId).ToList(), 1);

                if (newCurrentUnits.Count != GTGlobals.CurrentUnits.Count)
                {
                    // use default unit
                    GTGlobals.CurrentUnits.ClearUnits();
                    if (GTGlobals.HasMultiUnits)
                    {
                        Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTMultiUnitSwitchDialog(force: true)));
                    }
                    else
                    {
                        Messenger.Default.Send(new GTLoadSettingsBeforeValidationMessage());
                    }
                }
            }
            catch (Exception)
            {
                // The loop below still merges and saves any units already added to newCurrentUnits
                // before the exception.
                GTGlobals.CurrentUnits.ClearUnits();
                GTConfigDb.Instance.SaveLastUsedUnit(GTGlobals.CurrentUnits);
                if (GTGlobals.HasMultiUnits)
                {
                    Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTMultiUnitSwitchDialog(force: true)));
                }
                else
                {
                    Messenger.Default.Send(new GTLoadSettingsBeforeValidationMessage());
                }
            }

            // Merges from the root down the path. A unit with no environment id looks up id 0, and
            // a null result is skipped.
            foreach (GTTreeViewUnitItemDto unit in newCurrentUnits)
            {
                GTGlobals.CurrentUnits.AddOrReplace(unit);
                GTTblSystemEnvDto env = GTDataBase.GetInstance().GetSystemEnv(unit.Unit?.IntSysEnvId ?? 0);
                if (env != null)
                {
                    mergedSysEnv = mergedSysEnv.MergeSystemEnvs(env);
                }
            }

            GTConfigDb.Instance.SaveLastUsedUnit(GTGlobals.CurrentUnits);

            return mergedSysEnv;
        }

        /// <summary>
        /// Keeps unlocked units assigned to the local user, the local machine or a valid LDAP
        /// group, checked in that order. Any exception yields an empty list, which skips unit
        /// merging.
        /// </summary>
        private static List<GTTreeViewUnitItemDto> FilterUnits(IEnumerable<GTTreeViewUnitItemDto> units)
        {
            try
            {
                return units.Where(u => u.Unit.BlnLocked != GTYesNo.Yes && (CheckUsersOfUnits(u.Unit) || CheckComputerOfUnits(u.Unit) || CheckLdapQueries(u.Unit))).ToList();
            }
            catch
            {
                return new List<GTTreeViewUnitItemDto>(0);
            }
        }

        private static GTTblSystemEnvDto MergeComputerSystemEnvs(GTTblSystemEnvDto mergedSysEnv)
        {
            GTTblSystemEnvDto newEnv = GTDataBase.GetInstance().GetSystemEnvForComputer(Environment.MachineName);
            if (newEnv != null)
                mergedSysEnv = mergedSysEnv.MergeSystemEnvs(newEnv);

            return mergedSysEnv;
        }

        /// <summary>
        /// Only root units are filtered here. Children pass a different test in CheckChildUnits.
        /// </summary>
        private static GTTblSystemEnvDto MergeUnitSystemEnvs(GTTblSystemEnvDto mergedSysEnv)
        {
            IEnumerable<GTTreeViewUnitItemDto> rootUnits = GTDataBase.GetInstance().GetAllRootUnits();
            List<GTTreeViewUnitItemDto> validUnits = FilterUnits(rootUnits);
            return validUnits.Count == 0 ? mergedSysEnv : DoMergeUnitsSystemEnv(validUnits, mergedSysEnv);
        }

        /// <summary>
        /// If the user name has no environment, the input is returned unchanged. The machine-name
        /// merge works the same way.
        /// </summary>
        private static GTTblSystemEnvDto MergeUserSystemEnv(GTTblSystemEnvDto mergedSysEnv)
        {
            GTTblSystemEnvDto newEnv = GTDataBase.GetInstance().GetSystemEnvForUser(Environment.UserName);
            if (newEnv != null)
                mergedSysEnv = mergedSysEnv.MergeSystemEnvs(newEnv);

            return mergedSysEnv;
        }
    }
}
