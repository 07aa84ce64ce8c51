/*
 * Base class for release definitions that pass almost every lookup to a strategy of type S:
 * registry scanning, version and release strings, executable, and install and execution
 * directories. The strategy is set once at construction, bound back to this definition, and never
 * replaced, so each delegating method here answers through that one object.
 */
using System.Collections.Generic;
using Shared.AppStatus;
using Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.CoCreate
{
	public abstract class GTGenericCoCreateAppDefinition<S> : GTAbstractDefinition, IGTCoCreateDefinition, global::Shared.DApp.Generic.IGTAppDefinition where S : IGTCoCreateStrategy
	{
		protected double ComparableVersion { get; set; }

		public string Exe { get; protected set; }

		public string SoftwareVersion { get; set; }
		
		protected S Strategy { get; }

		public string Title { get; set; }

		protected GTGenericCoCreateAppDefinition(S strategy, GTAppStates flag) : base(flag)
		{
			Strategy = strategy;
			// SetDefinition is called inside this constructor, so a derived constructor body that
			// sets Release or ComparableVersion has not yet run when the strategy receives this
			// object.
			strategy.SetDefinition(this);
		}

		public override IEnumerable<global::Shared.DApp.Generic.IGTAppDefinition> FindAll()
		{
			return Strategy.ReadRegistry();
		}

		public override long GetComparableRelease()
		{
			// Returns the same strategy value as GetComparableVersion; the double
			// ComparableVersion property is not consulted by either method.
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

		public override bool IsHigherThan(string lowest)
		{
			// Both bounds are inclusive: if the strategy converts the bound to the very number it
			// reports for this definition, IsHigherThan and IsLowerThan both return true.
			return Strategy.GetComparableVersion() >= Strategy.ConvertToComparableVersion(lowest);
		}

		public override bool IsLowerThan(string highest)
		{
			return Strategy.GetComparableVersion() <= Strategy.ConvertToComparableVersion(highest);
		}

		public string GetExecutionDir()
		{
			return Strategy.GetExecutionDir();
		}

		public string GetInstallDir()
		{
			return Strategy.GetInstallDir();
		}
	}
}
