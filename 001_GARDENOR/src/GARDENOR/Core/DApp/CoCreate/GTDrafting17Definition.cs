/*
 * Definition for drafting release 17. The constructor passes "17.0" to the shared base and stores
 * 17 as ComparableVersion. Equality and a matching hash code cover the same eleven members, so two
 * separately created instances with equal member values compare equal.
 */
using System;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Util;

namespace GARDENOR.Core.DApp.CoCreate
{
    internal class GTDrafting17Definition : GTAbstractDraftingAppDefinition, IEquatable<GTDrafting17Definition>
    {
        private const int ReleaseNumber = 17;
        private const string ReleaseString = "17.0";

        public GTDrafting17Definition() : base(ReleaseString)
        {
            ComparableVersion = ReleaseNumber;
        }

        /// <summary>
        /// object.Equals handles a null on either side and treats two nulls as equal.
        /// ComparableVersion is the only member compared with ==. Keep this member list identical
        /// to the one in GetHashCode, or equal objects could hash differently.
        /// </summary>
        private static bool EqualsInternal(GTDrafting17Definition left, GTDrafting17Definition right)
        {
            return object.Equals(left.Path, right.Path)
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

        public virtual bool Equals(GTDrafting17Definition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        /// <summary>
        /// The runtime types must match exactly, so through this overload a subclass instance never
        /// equals a plain GTDrafting17Definition.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return GetType() == obj.GetType() && EqualsInternal(this, (GTDrafting17Definition) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply by 397 wrap on overflow instead of throwing.
            // Because * binds tighter than ^, each step is (hash * 397) XOR the next member's
            // hash, and a null member adds 0.
            unchecked
            {
                var hash = Path?.GetHashCode() ?? 0;
                // For example, if Path is null the seed is 0, and 0 * 397 ^ x equals x, so after
                // this line hash is just ComparableVersion's own hash code.
                hash = hash * 397 ^ ComparableVersion.GetHashCode();
                hash = hash * 397 ^ (Exe?.GetHashCode() ?? 0);
                hash = hash * 397 ^ (SoftwareVersion?.GetHashCode() ?? 0);
                hash = hash * 397 ^ Strategy.GetHashCode();
                hash = hash * 397 ^ (Title?.GetHashCode() ?? 0);
                hash = hash * 397 ^ (AutoGroup == null ? 0 : AutoGroup.GetHashCode());
                hash = hash * 397 ^ (Name?.GetHashCode() ?? 0);
                hash = hash * 397 ^ (Release?.GetHashCode() ?? 0);
                hash = hash * 397 ^ (SoftwareType?.GetHashCode() ?? 0);
                hash = hash * 397 ^ (Version?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
