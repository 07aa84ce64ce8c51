/*
 * Describes a KeyVR installation found on the machine. Release and version both return
 * CurrentVersion. The comparable numbers are parsed from it, and parse failures give 0. Every
 * release bound is accepted, and FindAll yields nothing.
 */
using System.Collections.Generic;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.KeyShot;
using Shared.DApp.Generic;
using Shared.DB.DTO;

namespace GARDENOR.Core.DApp.KeyVR;

/// <summary>
///     Generic installed software for KeyVR
/// </summary>
internal class GTGenericKeyVrAppDefinition : GTGenericLuxeonAppDefinition
{
    public string InstallDir { get; set; }

    public GTGenericKeyVrAppDefinition()
    {
        AutoGroup = new GTProjectGroup("KeyShot", 500, true, new GTGenericProjectCreator(), GTGroupType.Project);
        Name = "KeyShot";
        SoftwareType = "KeyShot";
    }

    public override IEnumerable<IGTAppDefinition> FindAll()
    {
        // Returns an empty list, so no further definitions are produced through this method.
        return new List<IGTAppDefinition>(0);
    }

    public override long GetComparableRelease()
    {
        var parts = GetRelease().Split('.');
        try
        {
            // "10.2" gives 10*1000 + 2*100 = 10200. A value without a dot, such as "11", has no
            // second part, so the caught exception returns 0.
            return int.Parse(parts[0]) * 1000 + int.Parse(parts[1]) * 100L;
        }
        catch
        {
            return 0L;
        }
    }

    public override long GetComparableVersion()
    {
        try
        {
            // "11" gives 11. A dotted value such as "10.2" fails to parse and gives 0.
            return int.Parse(GetVersion());
        }
        catch
        {
            return 0L;
        }
    }

    public string GetRelease()
    {
        return CurrentVersion;
    }

    public string GetVersion()
    {
        return CurrentVersion;
    }

    public override bool IsHigherThan(string lowest)
    {
        // Both bound checks return true, so any lowest or highest release limit accepts this
        // definition.
        return true;
    }

    public override bool IsLowerThan(string highest)
    {
        return true;
    }
}
