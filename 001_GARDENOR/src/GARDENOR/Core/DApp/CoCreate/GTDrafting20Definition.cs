/*
 * Describes drafting release 20.0 as a value object. The constructor passes "20.0" to the drafting
 * base and then sets the comparable version to 20.0. Equals and GetHashCode both cover the same
 * eleven properties, so equal objects give equal hashes.
 */
using GARDENOR.Shared.DApp.Generic;
using Shared.DB.DTO;
using System;

namespace GARDENOR.Core.DApp.CoCreate
{
	internal class GTDrafting20Definition : GTAbstractDraftingAppDefinition, IEquatable<GTDrafting20Definition>
	{
		private const int ReleaseNumber = 20;

		private const string ReleaseString = "20.0";

		/// <summary>
		/// This body executes after the base constructors, so ComparableVersion is unset while the
		/// base and strategy are initialised.
		/// </summary>
		public GTDrafting20Definition() : base("20.0")
		{
			base.ComparableVersion = 20.0;
		}

		/// <summary>
		/// Compares eleven properties in a fixed order and stops at the first that differs.
		/// ComparableVersion is tested with == on doubles, so it must be exactly equal. Adding a
		/// property here means adding it to GetHashCode too.
		/// </summary>
		private static bool EqualsInternal(GTDrafting20Definition left, GTDrafting20Definition right)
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

		/// <summary>
		/// This overload skips the runtime-type check, so a derived instance is judged on fields
		/// alone.
		/// </summary>
		public virtual bool Equals(GTDrafting20Definition other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return EqualsInternal(this, other);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// Matching runtime types are required, so a derived instance never equals a base one,
			// which keeps equality symmetric.
			return GetType() == obj.GetType() && EqualsInternal(this, (GTDrafting20Definition)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Unchecked arithmetic lets the multiply by 397 wrap instead of throwing. A null
				// Path seeds the hash with 0, so step two is just ComparableVersion's hash.
				int hash = Path != null ? Path.GetHashCode() : 0;
				hash = (hash * 397) ^ ComparableVersion.GetHashCode();
				hash = (hash * 397) ^ (Exe != null ? Exe.GetHashCode() : 0);
				hash = (hash * 397) ^ (SoftwareVersion != null ? SoftwareVersion.GetHashCode() : 0);
				// Strategy is used without a null check and throws if it is null.
				hash = (hash * 397) ^ Strategy.GetHashCode();
				hash = (hash * 397) ^ (Title != null ? Title.GetHashCode() : 0);
				hash = (hash * 397) ^ (AutoGroup != null ? AutoGroup.GetHashCode() : 0);
				hash = (hash * 397) ^ (Name != null ? Name.GetHashCode() : 0);
				hash = (hash * 397) ^ (Release != null ? Release.GetHashCode() : 0);
				hash = (hash * 397) ^ (SoftwareType != null ? SoftwareType.GetHashCode() : 0);
				hash = (hash * 397) ^ (Version != null ? Version.GetHashCode() : 0);
				return hash;
			}
		}
	}
}
