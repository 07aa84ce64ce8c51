/*
 * Builds the list of application definitions for every value of the GTCreoAppId enum, and supplies
 * one definition class per release, GTCreo2Definition through GTCreo8Definition.
 * GTCreoDefinitionBuilder.Create reads the valid release names attached to each app id and maps
 * each name to a GTProePathId. It then looks up the definition type tied to that id and creates it
 * through reflection, with the app id as the only constructor argument. The FindAll results of
 * every instance are merged into one list without duplicates, so the equality members of the
 * definition classes decide what counts as a duplicate. The release classes differ only in their
 * version strategy, release string, release number and license version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.DApp.Generic;
using Shared.Enums;
using NLog;

namespace GARDENOR.Core.DApp.Creo
{
    /// <summary>
    /// Implements IGTDefinitionBuilder and holds no state apart from the static logger. Create can
    /// therefore be called repeatedly, and each call rebuilds the list from scratch.
    /// </summary>
    internal class GTCreoDefinitionBuilder : IGTDefinitionBuilder
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the merged definitions and never returns null. It yields an empty list when the
        /// enum has no values, when no app id lists a valid release, or when every lookup and
        /// instantiation fails. Failures are handled per release value: a bad value is logged and
        /// skipped, and the remaining values and app ids are still processed.
        /// </summary>
        public List<IGTAppDefinition> Create()
        {
            // Enum.GetValues returns the declared members sorted by underlying value. That order
            // decides which of two equal definitions survives the union below, because Union keeps
            // the first occurrence.
            Array staticNames = Enum.GetValues(typeof(Api.Enums.SUT.GTCreoAppId));
            List<IGTAppDefinition> definitions = new List<IGTAppDefinition>();
            foreach (Api.Enums.SUT.GTCreoAppId appId in staticNames)
            {
                // Release names come from an attribute on the app id. They stay strings here and
                // are only turned into GTProePathId values in the inner loop.
                IEnumerable<string> values =
                    GTEnumHelperUtil.GetValidReleasesAttribute(appId);

                foreach (string value in values)
                {
                    try
                    {
                        // The boolean result is ignored. When the name does not parse, outRelease
                        // is left at the default value of GTProePathId, and the lookup below runs
                        // with that value.
                        Enum.TryParse(value, out Api.Enums.SUT.GTProePathId outRelease);
                        // The attribute lookup yields the definition type registered for this
                        // release. A null result means no type is registered, and the value is
                        // skipped without any log entry.
                        var defAttribute = GTEnumHelperUtil.GetDefinitionAttribute(outRelease);
                        if (defAttribute == null) continue;
                        // Activator.CreateInstance picks the constructor that takes a GTCreoAppId,
                        // such as the constructors of the classes below. If that constructor
                        // throws, or the created object is not an IGTAppDefinition, the exception
                        // lands in the inner catch. There it is logged only at Debug level, while
                        // errors from the lookup above reach the outer catch and are logged at
                        // Error.
                        try
                        {
                            //Generate and add Definition 
                            IGTAppDefinition def = (IGTAppDefinition)Activator.CreateInstance(defAttribute, appId);
                            // Union compares elements through GetHashCode and Equals, keeps the
                            // first occurrence of each and builds a new list on every pass. For
                            // example, existing entries A and B, merged with FindAll returning B
                            // and C, give A, B, C.
                            definitions = definitions.Union(def.FindAll()).ToList();
                        }
                        catch (Exception e)
                        {
                            //Log and Skip
                            Logger.Debug(e, "Class not type of Definition");
                        }
                    }
                    catch (Exception e)
                    {
                        // Reached for exceptions thrown outside the inner try, such as by the
                        // attribute lookup. The value is logged at Error and the exception detail
                        // separately at Debug, then the loop moves on to the next value.
                        Logger.Error("No Value found for {0}", value);
                        Logger.Debug(e);
                    }
                }
            }
            // Ordered by app id first, then by release value, then by the order FindAll returned,
            // with later duplicates dropped.
            return definitions;
        }
    }

    /// <summary>
    /// Definition for release string "2.0" and release number 30, using GTCreoOldStrategy for
    /// version comparison. GTCreo3Definition and GTCreo4Definition follow the same pattern on the
    /// old strategy, and GTCreo5Definition onward use GTCreoNewStrategy.
    /// </summary>
    internal class GTCreo2Definition : GTGenericCreoAppDefinition, IEquatable<GTCreo2Definition>
    {
        /// <summary>
        /// The constants are static, so they can be passed to the base constructor before the
        /// instance exists. Each instance is given its own newly created strategy object.
        /// </summary>
        public GTCreo2Definition(Api.Enums.SUT.GTCreoAppId appId) : base(new GTCreoOldStrategy(), appId, ReleaseString,
            ReleaseNumber)
        {
        }

        /// <summary>
        /// Getter-only auto-property with an initializer, so the value is fixed for every instance.
        /// Because it overrides the base member, EqualsInternal compares this overridden value.
        /// </summary>
        public override string BorrowBat { get; } = "ptcborrow.bat";

        /// <summary>
        /// License version string. It rises by one per release class, from 33.0 here to 39.0 in
        /// GTCreo8Definition, in step with ReleaseNumber going from 30 to 36.
        /// </summary>
        public override string LicVersion { get; } = "33.0";


        /// <summary>
        /// Inclusive lower bound: returns true when this definition's comparable version equals the
        /// converted lowest value, as well as when it exceeds it. Both sides go through the same
        /// strategy, so lowest is interpreted by this release's own conversion rules.
        /// </summary>
        public override bool IsHigherThan(string lowest)
        {
            return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
        }

        /// <summary>
        /// Inclusive upper bound, mirroring IsHigherThan. With lowest equal to highest, a range
        /// check that calls both methods accepts exactly the one version that converts to that
        /// value.
        /// </summary>
        public override bool IsLowerThan(string highest)
        {
            return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
        }

        /// <summary>
        /// Typed equality used through IEquatable. After the null and reference shortcuts it relies
        /// on EqualsInternal alone and, unlike the object overload, does not compare runtime types.
        /// </summary>
        public virtual bool Equals(GTCreo2Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires exactly the same runtime type before casting, so the cast cannot fail.
            // Through this overload, a GTCreo2Definition never equals an instance of another
            // release class.
            return GetType() == obj.GetType() && EqualsInternal(this, (GTCreo2Definition)obj);
        }

        /// <summary>
        /// Compares 22 members: AppId and ComparableVersion with ==, and the rest with
        /// object.Equals, which treats two nulls as equal and otherwise calls the instance Equals.
        /// Strategy is compared the same way, so whether two definitions built with separate
        /// strategy objects match depends on how the strategy type defines equality.
        /// </summary>
        private static bool EqualsInternal(GTCreo2Definition left, GTCreo2Definition right)
        {
            return object.Equals(left.BorrowBat, right.BorrowBat)
                   && object.Equals(left.LicVersion, right.LicVersion)
                   && left.AppId == right.AppId
                   && object.Equals(left.CommonFilesLocation, right.CommonFilesLocation)
                   && left.ComparableVersion == right.ComparableVersion
                   && object.Equals(left.Datecode, right.Datecode)
                   && object.Equals(left.DisplayName, right.DisplayName)
                   && object.Equals(left.Exe, right.Exe)
                   && object.Equals(left.InstallDir, right.InstallDir)
                   && object.Equals(left.InstallLocation, right.InstallLocation)
                   && object.Equals(left.InstallSource, right.InstallSource)
                   && object.Equals(left.InstallTime, right.InstallTime)
                   && object.Equals(left.LicenseKey, right.LicenseKey)
                   && object.Equals(left.QualityAgentOptIn, right.QualityAgentOptIn)
                   && object.Equals(left.RegUse1To250, right.RegUse1To250)
                   && object.Equals(left.Shipcode, right.Shipcode)
                   && object.Equals(left.Strategy, right.Strategy)
                   && object.Equals(left.AutoGroup, right.AutoGroup)
                   && object.Equals(left.Name, right.Name)
                   && object.Equals(left.Release, right.Release)
                   && object.Equals(left.SoftwareType, right.SoftwareType)
                   && object.Equals(left.Version, right.Version);
        }

        /// <summary>
        /// Both constants are handed to the base constructor. The release number rises by one per
        /// class, from 30 here to 36 in GTCreo8Definition.
        /// </summary>
        private const int ReleaseNumber = 30;
        private const string ReleaseString = "2.0";
    }

    /// <summary>
    /// Same shape as GTCreo2Definition, with release "3.0", release number 31 and license version
    /// 34.0, still on GTCreoOldStrategy.
    /// </summary>
    internal class GTCreo3Definition : GTGenericCreoAppDefinition, IEquatable<GTCreo3Definition>
    {
        public GTCreo3Definition(Api.Enums.SUT.GTCreoAppId appId) : base(new GTCreoOldStrategy(), appId, ReleaseString,
            ReleaseNumber)
        {
        }

        public override string BorrowBat { get; } = "ptcborrow.bat";

        public override string LicVersion { get; } = "34.0";

        /// <summary>
        /// Same inclusive comparison as in GTCreo2Definition, but both values come from this
        /// instance's own strategy and version.
        /// </summary>
        public override bool IsHigherThan(string lowest)
        {
            return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
        }

        public override bool IsLowerThan(string highest)
        {
            return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
        }

        public virtual bool Equals(GTCreo3Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type check comes first, so a GTCreo2Definition with equal member values still
            // compares unequal here.
            return GetType() == obj.GetType() && EqualsInternal(this, (GTCreo3Definition)obj);
        }

        /// <summary>
        /// Same member list as the other release classes. A member added to the base type is only
        /// part of equality, and so of the union de-duplication in Create, once it is added to each
        /// of these seven copies.
        /// </summary>
        private static bool EqualsInternal(GTCreo3Definition left, GTCreo3Definition right)
        {
            return object.Equals(left.BorrowBat, right.BorrowBat)
                   && object.Equals(left.LicVersion, right.LicVersion)
                   && left.AppId == right.AppId
                   && object.Equals(left.CommonFilesLocation, right.CommonFilesLocation)
                   && left.ComparableVersion == right.ComparableVersion
                   && object.Equals(left.Datecode, right.Datecode)
                   && object.Equals(left.DisplayName, right.DisplayName)
                   && object.Equals(left.Exe, right.Exe)
                   && object.Equals(left.InstallDir, right.InstallDir)
                   && object.Equals(left.InstallLocation, right.InstallLocation)
                   && object.Equals(left.InstallSource, right.InstallSource)
                   && object.Equals(left.InstallTime, right.InstallTime)
                   && object.Equals(left.LicenseKey, right.LicenseKey)
                   && object.Equals(left.QualityAgentOptIn, right.QualityAgentOptIn)
                   && object.Equals(left.RegUse1To250, right.RegUse1To250)
                   && object.Equals(left.Shipcode, right.Shipcode)
                   && object.Equals(left.Strategy, right.Strategy)
                   && object.Equals(left.AutoGroup, right.AutoGroup)
                   && object.Equals(left.Name, right.Name)
                   && object.Equals(left.Release, right.Release)
                   && object.Equals(left.SoftwareType, right.SoftwareType)
                   && object.Equals(left.Version, right.Version);
        }

        private const int ReleaseNumber = 31;
        private const string ReleaseString = "3.0";
    }

    /// <summary>
    /// Last release class on GTCreoOldStrategy, with release string "4.0", release number 32 and
    /// license version 35.0.
    /// </summary>
    internal class GTCreo4Definition : GTGenericCreoAppDefinition, IEquatable<GTCreo4Definition>
    {
        public GTCreo4Definition(Api.Enums.SUT.GTCreoAppId appId) : base(new GTCreoOldStrategy(), appId, ReleaseString,
            ReleaseNumber)
        {
        }

        public override string BorrowBat { get; } = "ptcborrow.bat";

        public override string LicVersion { get; } = "35.0";

        public override bool IsHigherThan(string lowest)
        {
            return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
        }

        public override bool IsLowerThan(string highest)
        {
            return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
        }

        /// <summary>
        /// Typed overload: a null argument returns false and the same instance returns true, before
        /// any member is read.
        /// </summary>
        public virtual bool Equals(GTCreo4Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return GetType() == obj.GetType() && EqualsInternal(this, (GTCreo4Definition)obj);
        }

        private static bool EqualsInternal(GTCreo4Definition left, GTCreo4Definition right)
        {
            return object.Equals(left.BorrowBat, right.BorrowBat)
                   && object.Equals(left.LicVersion, right.LicVersion)
                   && left.AppId == right.AppId
                   && object.Equals(left.CommonFilesLocation, right.CommonFilesLocation)
                   && left.ComparableVersion == right.ComparableVersion
                   && object.Equals(left.Datecode, right.Datecode)
                   && object.Equals(left.DisplayName, right.DisplayName)
                   && object.Equals(left.Exe, right.Exe)
                   && object.Equals(left.InstallDir, right.InstallDir)
                   && object.Equals(left.InstallLocation, right.InstallLocation)
                   && object.Equals(left.InstallSource, right.InstallSource)
                   && object.Equals(left.InstallTime, right.InstallTime)
                   && object.Equals(left.LicenseKey, right.LicenseKey)
                   && object.Equals(left.QualityAgentOptIn, right.QualityAgentOptIn)
                   && object.Equals(left.RegUse1To250, right.RegUse1To250)
                   && object.Equals(left.Shipcode, right.Shipcode)
                   && object.Equals(left.Strategy, right.Strategy)
                   && object.Equals(left.AutoGroup, right.AutoGroup)
                   && object.Equals(left.Name, right.Name)
                   && object.Equals(left.Release, right.Release)
                   && object.Equals(left.SoftwareType, right.SoftwareType)
                   && object.Equals(left.Version, right.Version);
        }

        /// <summary>
        /// The release string keeps the "X.0" form used by the old-strategy classes. The
        /// new-strategy classes from GTCreo5Definition onward use a bare number.
        /// </summary>
        private const int ReleaseNumber = 32;
        private const string ReleaseString = "4.0";
    }

    /// <summary>
    /// First release class on GTCreoNewStrategy. Its release string drops the ".0" suffix, while
    /// release number 33 and license version 36.0 continue the sequence.
    /// </summary>
    internal class GTCreo5Definition : GTGenericCreoAppDefinition, IEquatable<GTCreo5Definition>
    {
        public GTCreo5Definition(Api.Enums.SUT.GTCreoAppId appId) : base(new GTCreoNewStrategy(), appId, ReleaseString,
            ReleaseNumber)
        {
        }

        public override string BorrowBat { get; } = "ptcborrow.bat";

        public override string LicVersion { get; } = "36.0";

        /// <summary>
        /// Same text as in the old-strategy classes, but GetComparableVersion and
        /// ConvertToComparableVersion now come from GTCreoNewStrategy. The string lowest is
        /// therefore converted by that strategy's rules rather than those used in
        /// GTCreo4Definition.
        /// </summary>
        public override bool IsHigherThan(string lowest)
        {
            return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
        }

        public override bool IsLowerThan(string highest)
        {
            return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
        }

        public virtual bool Equals(GTCreo5Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match first, so a GTCreo4Definition and a GTCreo5Definition never compare
            // equal here, even though they share a base class.
            return GetType() == obj.GetType() && EqualsInternal(this, (GTCreo5Definition)obj);
        }

        private static bool EqualsInternal(GTCreo5Definition left, GTCreo5Definition right)
        {
            return object.Equals(left.BorrowBat, right.BorrowBat)
                   && object.Equals(left.LicVersion, right.LicVersion)
                   && left.AppId == right.AppId
                   && object.Equals(left.CommonFilesLocation, right.CommonFilesLocation)
                   && left.ComparableVersion == right.ComparableVersion
                   && object.Equals(left.Datecode, right.Datecode)
                   && object.Equals(left.DisplayName, right.DisplayName)
                   && object.Equals(left.Exe, right.Exe)
                   && object.Equals(left.InstallDir, right.InstallDir)
                   && object.Equals(left.InstallLocation, right.InstallLocation)
                   && object.Equals(left.InstallSource, right.InstallSource)
                   && object.Equals(left.InstallTime, right.InstallTime)
                   && object.Equals(left.LicenseKey, right.LicenseKey)
                   && object.Equals(left.QualityAgentOptIn, right.QualityAgentOptIn)
                   && object.Equals(left.RegUse1To250, right.RegUse1To250)
                   && object.Equals(left.Shipcode, right.Shipcode)
                   && object.Equals(left.Strategy, right.Strategy)
                   && object.Equals(left.AutoGroup, right.AutoGroup)
                   && object.Equals(left.Name, right.Name)
                   && object.Equals(left.Release, right.Release)
                   && object.Equals(left.SoftwareType, right.SoftwareType)
                   && object.Equals(left.Version, right.Version);
        }


        private const int ReleaseNumber = 33;
        private const string ReleaseString = "5";
    }

    /// <summary>
    /// Release "6" on GTCreoNewStrategy, with release number 34 and license version 37.0.
    /// </summary>
    internal class GTCreo6Definition : GTGenericCreoAppDefinition, IEquatable<GTCreo6Definition>
    {
        public GTCreo6Definition(Api.Enums.SUT.GTCreoAppId appId) : base(new GTCreoNewStrategy(), appId, ReleaseString,
            ReleaseNumber)
        {
        }

        public override string BorrowBat { get; } = "ptcborrow.bat";

        public override string LicVersion { get; } = "37.0";

        public override bool IsHigherThan(string lowest)
        {
            return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
        }

        /// <summary>
        /// Inclusive upper bound. A highest string that converts to this release's own comparable
        /// version returns true.
        /// </summary>
        public override bool IsLowerThan(string highest)
        {
            return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
        }

        public virtual bool Equals(GTCreo6Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so instances of classes derived from
            // GTCreo6Definition fail this check.
            return GetType() == obj.GetType() && EqualsInternal(this, (GTCreo6Definition)obj);
        }

        private static bool EqualsInternal(GTCreo6Definition left, GTCreo6Definition right)
        {
            return object.Equals(left.BorrowBat, right.BorrowBat)
                   && object.Equals(left.LicVersion, right.LicVersion)
                   && left.AppId == right.AppId
                   && object.Equals(left.CommonFilesLocation, right.CommonFilesLocation)
                   && left.ComparableVersion == right.ComparableVersion
                   && object.Equals(left.Datecode, right.Datecode)
                   && object.Equals(left.DisplayName, right.DisplayName)
                   && object.Equals(left.Exe, right.Exe)
                   && object.Equals(left.InstallDir, right.InstallDir)
                   && object.Equals(left.InstallLocation, right.InstallLocation)
                   && object.Equals(left.InstallSource, right.InstallSource)
                   && object.Equals(left.InstallTime, right.InstallTime)
                   && object.Equals(left.LicenseKey, right.LicenseKey)
                   && object.Equals(left.QualityAgentOptIn, right.QualityAgentOptIn)
                   && object.Equals(left.RegUse1To250, right.RegUse1To250)
                   && object.Equals(left.Shipcode, right.Shipcode)
                   && object.Equals(left.Strategy, right.Strategy)
                   && object.Equals(left.AutoGroup, right.AutoGroup)
                   && object.Equals(left.Name, right.Name)
                   && object.Equals(left.Release, right.Release)
                   && object.Equals(left.SoftwareType, right.SoftwareType)
                   && object.Equals(left.Version, right.Version);
        }

        private const int ReleaseNumber = 34;
        private const string ReleaseString = "6";
    }

    /// <summary>
    /// Release "7" on GTCreoNewStrategy, with release number 35 and license version 38.0.
    /// </summary>
    internal class GTCreo7Definition : GTGenericCreoAppDefinition, IEquatable<GTCreo7Definition>
    {
        public GTCreo7Definition(Api.Enums.SUT.GTCreoAppId appId) : base(new GTCreoNewStrategy(), appId, ReleaseString,
            ReleaseNumber)
        {
        }

        public override string BorrowBat { get; } = "ptcborrow.bat";

        public override string LicVersion { get; } = "38.0";

        public override bool IsHigherThan(string lowest)
        {
            return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
        }

        public override bool IsLowerThan(string highest)
        {
            return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
        }

        /// <summary>
        /// Reached through IEquatable, for example by Union in Create. No runtime type check is
        /// made here, only the null and reference shortcuts before EqualsInternal.
        /// </summary>
        public virtual bool Equals(GTCreo7Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return GetType() == obj.GetType() && EqualsInternal(this, (GTCreo7Definition)obj);
        }

        private static bool EqualsInternal(GTCreo7Definition left, GTCreo7Definition right)
        {
            return object.Equals(left.BorrowBat, right.BorrowBat)
                   && object.Equals(left.LicVersion, right.LicVersion)
                   && left.AppId == right.AppId
                   && object.Equals(left.CommonFilesLocation, right.CommonFilesLocation)
                   && left.ComparableVersion == right.ComparableVersion
                   && object.Equals(left.Datecode, right.Datecode)
                   && object.Equals(left.DisplayName, right.DisplayName)
                   && object.Equals(left.Exe, right.Exe)
                   && object.Equals(left.InstallDir, right.InstallDir)
                   && object.Equals(left.InstallLocation, right.InstallLocation)
                   && object.Equals(left.InstallSource, right.InstallSource)
                   && object.Equals(left.InstallTime, right.InstallTime)
                   && object.Equals(left.LicenseKey, right.LicenseKey)
                   && object.Equals(left.QualityAgentOptIn, right.QualityAgentOptIn)
                   && object.Equals(left.RegUse1To250, right.RegUse1To250)
                   && object.Equals(left.Shipcode, right.Shipcode)
                   && object.Equals(left.Strategy, right.Strategy)
                   && object.Equals(left.AutoGroup, right.AutoGroup)
                   && object.Equals(left.Name, right.Name)
                   && object.Equals(left.Release, right.Release)
                   && object.Equals(left.SoftwareType, right.SoftwareType)
                   && object.Equals(left.Version, right.Version);
        }

        private const int ReleaseNumber = 35;
        private const string ReleaseString = "7";
    }

    /// <summary>
    /// Highest release class here: release "8", release number 36 and license version 39.0 on
    /// GTCreoNewStrategy. Create only instantiates a definition class that the attribute lookup
    /// returns for some GTProePathId, so a class for a further release also needs such an entry.
    /// </summary>
    internal class GTCreo8Definition : GTGenericCreoAppDefinition, IEquatable<GTCreo8Definition>
    {
        public GTCreo8Definition(Api.Enums.SUT.GTCreoAppId appId) : base(new GTCreoNewStrategy(), appId, ReleaseString,
            ReleaseNumber)
        {
        }

        public override string BorrowBat { get; } = "ptcborrow.bat";

        public override string LicVersion { get; } = "39.0";

        public override bool IsHigherThan(string lowest)
        {
            return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
        }

        public override bool IsLowerThan(string highest)
        {
            return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
        }

        public virtual bool Equals(GTCreo8Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return GetType() == obj.GetType() && EqualsInternal(this, (GTCreo8Definition)obj);
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first mismatching member, so later members are not
        /// read once one differs.
        /// </summary>
        private static bool EqualsInternal(GTCreo8Definition left, GTCreo8Definition right)
        {
            return object.Equals(left.BorrowBat, right.BorrowBat)
                   && object.Equals(left.LicVersion, right.LicVersion)
                   && left.AppId == right.AppId
                   && object.Equals(left.CommonFilesLocation, right.CommonFilesLocation)
                   && left.ComparableVersion == right.ComparableVersion
                   && object.Equals(left.Datecode, right.Datecode)
                   && object.Equals(left.DisplayName, right.DisplayName)
                   && object.Equals(left.Exe, right.Exe)
                   && object.Equals(left.InstallDir, right.InstallDir)
                   && object.Equals(left.InstallLocation, right.InstallLocation)
                   && object.Equals(left.InstallSource, right.InstallSource)
                   && object.Equals(left.InstallTime, right.InstallTime)
                   && object.Equals(left.LicenseKey, right.LicenseKey)
                   && object.Equals(left.QualityAgentOptIn, right.QualityAgentOptIn)
                   && object.Equals(left.RegUse1To250, right.RegUse1To250)
                   && object.Equals(left.Shipcode, right.Shipcode)
                   && object.Equals(left.Strategy, right.Strategy)
                   && object.Equals(left.AutoGroup, right.AutoGroup)
                   && object.Equals(left.Name, right.Name)
                   && object.Equals(left.Release, right.Release)
                   && object.Equals(left.SoftwareType, right.SoftwareType)
                   && object.Equals(left.Version, right.Version);
        }

        /// <summary>
        /// Release number 36 and release string "8" end the sequence that starts at 30 and "2.0" in
        /// GTCreo2Definition.
        /// </summary>
        private const int ReleaseNumber = 36;
        private const string ReleaseString = "8";
    }
}
