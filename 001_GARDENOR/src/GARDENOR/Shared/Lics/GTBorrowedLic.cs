/*
 * Loads the current user's borrowed-license records from the FLEXlm Borrow registry value and
 * answers when a borrow ends. ReRead runs from the constructor and can be called again; it
 * rebuilds the list from scratch. It hands records that have already expired to the license
 * manager's ReturnLicense and keeps the rest, and an empty result posts a removal of the Borrow
 * app status. The GetBorrowEndDate overloads then search the kept records by type, name and
 * minimum version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Extensions;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Shared.Lics
{
    public class GTBorrowedLic
    {
        public int Duration { get; }

        public DateTime EDate { get; }

        public GTLicType LicType { get; }

        public string Name { get; }

        public int SDate { get; }

        public int Version { get; }

        public GTBorrowedLic(int sDate, int duration, GTLicType t, string name, int version)
        {
            SDate = sDate;

            Duration = duration;

            LicType = t;

            Name = name;

            var start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Start and duration are seconds counted from the Unix epoch in UTC, so sDate 16 and
            // duration 32 give an end 48 seconds past the epoch. That instant is shifted to local
            // time so it can be compared with DateTime.Now.
            EDate = start.AddSeconds(sDate + duration).ToLocalTime();

            Version = version;
        }
    }

    public class GTBorrowedLicHolder : List<GTBorrowedLic>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public GTBorrowedLicHolder()
        {
            ReRead();
        }

        /// <summary>
        /// Returns the end date of the first record of type t whose name starts with the prefix,
        /// ignoring case, and whose Version is at least version. When nothing matches, First throws
        /// and the catch turns that into null.
        /// </summary>
        public DateTime? GetBorrowEndDate(string featureStartsWith, GTLicType t, int version = 0)
        {
            try
            {
                var lic = this.First(x => x.LicType == t && x.Name.StartsWith(featureStartsWith, StringComparison.OrdinalIgnoreCase) && x.Version >= version);

                return lic.EDate;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gives the earliest end date over all non-empty feature names, each matched by its exact
        /// name, ignoring case. The result is null when a required feature is not borrowed, and
        /// also when no usable name is given.
        /// </summary>
        public DateTime? GetBorrowEndDate(IEnumerable<string> features, GTLicType t, int version = 0)
        {
            DateTime? min = null;

            foreach (string f in features.Where(f => !f.IsEmpty()))
            {
                try
                {
                    DateTime end = this.First(x => x.LicType == t && string.Equals(x.Name, f, StringComparison.OrdinalIgnoreCase) && x.Version >= version).EDate;

                    if (min != null && end >= min) continue;

                    min = end;

                }
                catch
                {
                    // A missing "247" is skipped for any type, because && binds tighter than ||,
                    // while a missing "325" is skipped only for Ptc. Any other missing feature
                    // makes the whole answer null.
                    if (f == "247" || f == "325" && t == GTLicType.Ptc) continue;

                    return null;
                }
            }

            return min;
        }

        public void ReRead()
        {
            // Clearing first keeps repeated calls from stacking duplicate records.
            Clear();
            try
            {
                const string regKey = @"Software\FLEXlm License Manager\Borrow\";

                var key = GTRegistryReaderUtil.ReadCurrentUser(regKey);

                // No key, or no byte-array value, means nothing is borrowed.
                if (key?.GetValue("infoborrow") is not byte[] infoBorrow)
                {
                    Clear();
                    return;
                }
                var sbInfo = Encoding.UTF8.GetString(infoBorrow);

                string[] licenseEntries = sbInfo.Split(new[]
                {
                    '\n'
                }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var licenseEntry in licenseEntries)
                {
                    var entry = licenseEntry.Split(new[]
                    {
                        '+'
                    }, StringSplitOptions.RemoveEmptyEntries);

                    // Lines without a '+' separator are skipped. A line with exactly two fields
                    // throws at entry[2], and the outer catch then empties the whole list.
                    if (entry.Length == 1)
                    {
                        continue;
                    }

                    var dates = entry[2].Split('-');

                    // The first two '-' parts are hexadecimal, so "10-20" reads as 16 and 32
                    // seconds.
                    var sDate = Convert.ToInt32(dates[0], 16);

                    var duration = Convert.ToInt32(dates[1], 16);
                    var version = 0;
                    // The fifth part is optional: if it is missing or unparsable the version stays
                    // 0, and a value such as 12.5 truncates to 12.
                    try
                    {
                        version = (int)Double.Parse(dates[4]);
                    }
                    catch
                    {
                        // ignored
                    }
                    var lic = new GTBorrowedLic(sDate, duration, GetLicType(entry[0]), entry[1], version);

                    if (lic.EDate < DateTime.Now)
                        GTGlobals.LicenseManager.ReturnLicense(lic);
                    else
                        Add(lic);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                Clear();
            }

            // This is also reached after a failed read, so the Borrow status is dropped whenever
            // no live record remains.
            if (Count == 0)
                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.Borrow, null));
        }

        private static GTLicType GetLicType(string s) =>
            string.Equals(s, "GENIUS", StringComparison.OrdinalIgnoreCase) ? GTLicType.Genius : GTLicType.Ptc;
    }
}
