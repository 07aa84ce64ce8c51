/*
 * Describes a project group with a position, a creator and a group type. Equality and hashing use
 * only Name, compared with ordinal, case-sensitive string equality. Name can be set after
 * construction, so renaming a group already stored as a HashSet entry or dictionary key changes
 * its hash while it sits there.
 */
using System;
using Shared.DB.DTO;

namespace Shared.DApp.Generic {
    public class GTProjectGroup : IEquatable<GTProjectGroup> {
        public GTProjectGroup(string name, int pos, bool isAutoGroup, IGTProjectCreator creator, GTGroupType groupType) {
            Name = name;
            Pos = pos;
            IsAutoGroup = isAutoGroup;
            Creator = creator;
            GroupType = groupType;
        }

        public IGTProjectCreator Creator { get; }

        public GTGroupType GroupType { get; }

        private bool IsAutoGroup { get; }

        public string Name { get; set; }

        public int Pos { get; }

        /// <summary>
        /// Unlike the object overload, this one does not compare runtime types, so two different
        /// subclasses with the same Name are equal here.
        /// </summary>
        public virtual bool Equals(GTProjectGroup other) {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualsInternal(this, other);
        }

        public override bool Equals(object obj) {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The object overload also requires identical runtime types, so a derived instance
            // never equals a base instance through this path.
            return GetType() == obj.GetType() && EqualsInternal(this, (GTProjectGroup)obj);
        }

        /// <summary>
        /// A null Name hashes to 0, and two groups with null names are equal because the static
        /// Equals treats two nulls as equal.
        /// </summary>
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        private static bool EqualsInternal(GTProjectGroup left, GTProjectGroup right) => Equals(left.Name, right.Name);
    }
}
