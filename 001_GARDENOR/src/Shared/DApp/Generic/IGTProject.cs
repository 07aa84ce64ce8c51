/*
 * Joins a basic project with its view model and activator context. The builders take a concrete
 * project configuration, and the creator copies or creates projects. The out variance lets a
 * project with derived argument types be used where base types are expected.
 */
namespace Shared.DApp.Generic {
    public interface IGTProject<out P, out S, out M, out Lc, out Ac> : IGTBasicProject<P, S, Lc>, IGTGenericProject where P : IGTProjectConfiguration where S : GTSystemConfiguration where M : IGTAppViewModel where Lc : IGTLicenseContext where Ac : IGTActivatorContext {

        /// <summary>
        /// The instance of the App activator
        /// </summary>
        /// <value>
        /// Instance of activator
        /// </value>
        Ac ActivatorContext { get; }

        M Model { get; }
    }

    /// <summary>
    /// The in variance on C lets a builder for a base configuration type stand in for a builder for
    /// a derived one.
    /// </summary>
    public interface IGTProjectBuilder<in C> : IGTGenericProjectBuilder where C : IGTProjectConfiguration {
        IGTGenericProject CreateOne(C prj);

        IGTGenericProject DoCreateOne(C prj);
    }

    public interface IGTProjectCreator {
        IGTGenericProject Copy(object tpl);

        void CreateNew(GTProjectGroup group);
    }
}
