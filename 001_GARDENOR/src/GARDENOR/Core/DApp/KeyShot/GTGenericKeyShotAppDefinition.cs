using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.KeyShot;
using Shared.DApp.Generic;
using Shared.DB.DTO;

namespace GARDENOR.Core.DApp.KeyShot;

/// <summary>
///     Generic installed software for Keyshot
/// </summary>
internal class GTGenericKeyShotAppDefinition : GTGenericLuxeonAppDefinition
{
    public GTGenericKeyShotAppDefinition()
    {
        AutoGroup = new GTProjectGroup("KeyShot", 500, true, new GTGenericProjectCreator(), GTGroupType.Project);
        Name = "KeyShot";
        SoftwareType = "KeyShot";
    }

    public string GetRelease()
    {
        // Takes the first three characters, so "9.1.2" gives "9.1". Shorter text throws.
        return CurrentVersion.Substring(0, 3);
    }

    public string GetVersion()
    {
        // Takes the rest after those three characters, so "9.1.2" gives ".2".
        return CurrentVersion.Substring(3);
    }

    public override bool IsHigherThan(string lowest)
    {
        // Version range checks always pass for this definition.
        return true;
    }

    public override bool IsLowerThan(string highest)
    {
        return true;
    }
}
