/*
 * Holds a registry version string and a typed definition, and leaves the concrete lookups to
 * subclasses. ReadRegistry creates an empty list, lets the subclass fill it through
 * CreateDefinition, and returns that list. The path and version queries are abstract, and
 * subclasses read them from Definition.
 */
using System.Collections.Generic;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.CoCreate
{
    public abstract class GTAbstractCoCreateStrategy<D> : IGTCoCreateStrategy
                                                          where D : IGTCoCreateDefinition
    {
        public string     RegVersion { get; }
        protected D       Definition { get; set; }

        protected GTAbstractCoCreateStrategy(string regVersion)
        {
            RegVersion = regVersion;
        }

        public IEnumerable<IGTAppDefinition> ReadRegistry()
        {
            var lst = new List<IGTAppDefinition>();
            CreateDefinition(lst);
            return lst;
        }

        protected abstract void CreateDefinition(List<IGTAppDefinition> list);
        public abstract long ConvertToComparableVersion(string version);
        public abstract long GetComparableVersion();
        public abstract string GetExecFile();
        public abstract string GetExecutionDir();
        public abstract string GetInstallDir();
        public abstract string GetRelease();
        public abstract string GetVersion();

		public void SetDefinition(IGTCoCreateDefinition d)
		{
			// The cast throws InvalidCastException when d is not a D. Subclasses read their
			// settings from this instance, so it has to be set before their methods use it.
			Definition = (D)d;
		}
    }
}
