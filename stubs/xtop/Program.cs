// Stand-in for Creo Parametric 7.0.2.0, the CAD host that GARDENOR starts; no Creo can be had here.
// One small program serves as the two files of an installation that GARDENOR looks for:
// "Common Files\x86e_win64\obj\xtop.exe", whose file version (major 35: Creo 7) and product version
// (the release 7.0.2.0) GARDENOR reads to tell the release of an installation given by path, and
// "parametric\bin\parametric.exe", which must exist for an installation found in the registry and
// which GARDENOR's start batch calls with the gardenor.psf start key. Run, it does nothing.
using System.Reflection;

[assembly: AssemblyFileVersion("35.0.2.0")]
[assembly: AssemblyInformationalVersion("7.0.2.0")]

namespace Xtop
{
    internal static class Program
    {
        private static int Main() => 0;
    }
}
