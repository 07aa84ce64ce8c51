/*
 * Read-only view of a configuration group: its access kind, configuration scope, ids and name,
 * plus a settable icon.
 */
using Shared.DB.Enums;

namespace Shared.ViewModel {
    public interface IGTConfigGroup {

        GTAccessGroupType AccessGroupType { get;  }

        GTConfigType ConfigType { get; }

        object Icon { get; set; }

        long Id { get; }

        string Name { get; }

        long SystemEnvId { get; }

    }
}
