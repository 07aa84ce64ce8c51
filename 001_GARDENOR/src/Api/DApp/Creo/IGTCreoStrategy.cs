/*
 * Declares what a Creo strategy provides for one installation. It reads application definitions
 * from the registry, binds to a definition or a path, and answers queries for directories, files,
 * release, version and languages. Version strings can be turned into long values for comparison.
 */
using System.Collections.Generic;
using Api.Enums.SUT;
using GARDENOR.Core.DApp.Creo;
using Shared.DApp.Generic;

namespace Api.DApp.Creo
{
    public interface IGTCreoStrategy
    {
        void ApplyLangValues();
        long ConvertToComparableVersion( string version );
        List<GTCreoLangId> GetAllLangs();
        string GetCommonsDirRelative();
        long GetComparableVersion();
        /// <summary>
        /// Erstellt die Start-Kommandozeile für Creo
        /// </summary>
        /// <param name="psf">Psf-Datei</param>
        /// <returns>Kommandozeile zum starten</returns>
        string GetCreoStartString( string psf, bool borrow );
        string GetExecFile();
        string GetExecutionDir();
        string GetInstallDir();
        List<GTCreoLangId> GetInstalledLangs();
        string GetPfPlStatus();
        string GetProeRelease();
        string GetPsfFile( string psf );
        string GetRelease();
        string GetTextDir();
        string GetVersion();
        IEnumerable<IGTAppDefinition> ReadRegistry();
        void SetByPath( string path );
        /// <summary>
        /// Takes the concrete GTGenericCreoAppDefinition, whereas ReadRegistry yields items typed
        /// only as IGTAppDefinition.
        /// </summary>
        void SetDefinition( GTGenericCreoAppDefinition definition );
    }
}
