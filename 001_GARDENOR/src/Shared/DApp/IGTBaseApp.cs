/*
 * Base application contract: borrow flag, definition, auto group, version and release data,
 * execution path, setting resolution and error state.
 */
namespace Shared.DApp {
    public interface IGTBaseApp {
        bool Borrow { get; set; }

        Generic.IGTAppDefinition GetAppDefinition();

        Generic.GTProjectGroup GetAutoGroup();

        long GetComparableVersion();

        string GetExecutionDir();

        string GetExecutionFile();

        string GetRelease();

        string GetVersion();

        bool HasErrors();

        string ResolveSetting(string setting);

        void SetError(GTErrorObject error);
    }
}
