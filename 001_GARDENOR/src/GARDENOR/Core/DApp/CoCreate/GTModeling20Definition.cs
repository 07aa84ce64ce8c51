using System;
using System.Diagnostics;
using System.CodeDom.Compiler;
using Shared.Util;

namespace GARDENOR.Core.DApp.CoCreate
{
    class GTModeling20Definition : GTAbstractModelingAppDefinition, IEquatable<GTModeling20Definition>
    {
        const int ReleaseNumber = 20;
        const string ReleaseString = "20.0";

        public GTModeling20Definition()
            :base(ReleaseString)
        {
            ComparableVersion = ReleaseNumber;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Equals.Fody", "4.0.1.0")]
        static bool EqualsInternal(GTModeling20Definition left, GTModeling20Definition right)
        {
            return object.Equals(left.ConfigLang, right.ConfigLang)
                && object.Equals(left.Demomode, right.Demomode)
                && object.Equals(left.Description, right.Description)
                && object.Equals(left.InstallType, right.InstallType)
                && object.Equals(left.LicServer, right.LicServer)
                && object.Equals(left.PathName, right.PathName)
                && left.ComparableVersion == right.ComparableVersion
                && object.Equals(left.Exe, right.Exe)
                && object.Equals(left.SoftwareVersion, right.SoftwareVersion)
                && object.Equals(left.Strategy, right.Strategy)
                && object.Equals(left.Title, right.Title)
                && object.Equals(left.AutoGroup, right.AutoGroup)
                && object.Equals(left.Name, right.Name)
                && object.Equals(left.Release, right.Release)
                && object.Equals(left.SoftwareType, right.SoftwareType)
                && object.Equals(left.Version, right.Version);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Equals.Fody", "4.0.1.0")]
        public virtual bool Equals(GTModeling20Definition other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return EqualsInternal(this, other);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Equals.Fody", "4.0.1.0")]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return GetType() == obj.GetType() && EqualsInternal(this, (GTModeling20Definition)obj);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Equals.Fody", "4.0.1.0")]
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = ConfigLang == null ? 0 : ConfigLang.GetHashCode();
                hash = (hash * 397) ^ (Demomode == null ? 0 : Demomode.GetHashCode());
                hash = (hash * 397) ^ (Description == null ? 0 : Description.GetHashCode());
                hash = (hash * 397) ^ (InstallType == null ? 0 : InstallType.GetHashCode());
                hash = (hash * 397) ^ (LicServer == null ? 0 : LicServer.GetHashCode());
                hash = (hash * 397) ^ (PathName == null ? 0 : PathName.GetHashCode());
                hash = (hash * 397) ^ ComparableVersion.GetHashCode();
                hash = (hash * 397) ^ (Exe == null ? 0 : Exe.GetHashCode());
                hash = (hash * 397) ^ (SoftwareVersion == null ? 0 : SoftwareVersion.GetHashCode());
                hash = (hash * 397) ^ Strategy.GetHashCode();
                hash = (hash * 397) ^ (Title == null ? 0 : Title.GetHashCode());
                hash = (hash * 397) ^ (AutoGroup == null ? 0 : AutoGroup.GetHashCode());
                hash = (hash * 397) ^ (Name == null ? 0 : Name.GetHashCode());
                hash = (hash * 397) ^ (Release == null ? 0 : Release.GetHashCode());
                hash = (hash * 397) ^ (SoftwareType == null ? 0 : SoftwareType.GetHashCode());
                hash = (hash * 397) ^ (Version == null ? 0 : Version.GetHashCode());
                return hash;
            }
        }
    }
}
