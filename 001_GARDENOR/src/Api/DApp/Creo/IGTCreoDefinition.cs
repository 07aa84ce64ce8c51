/*
 * Describes a Creo application definition: its executable, borrow batch file, common-files
 * location and release.
 */
using Shared.DApp.Generic;

namespace Api.DApp.Creo
{
    public interface IGTCreoDefinition : IGTAppDefinition
    {
        string GetExecFile();
        string BorrowBat { get; }
        string CommonFilesLocation { get; }
        string Release { get; }
    }
}
