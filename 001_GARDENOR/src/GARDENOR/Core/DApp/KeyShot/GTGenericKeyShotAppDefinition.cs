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
        // Takes the text before the second dot, so "9.1.2" gives "9.1" and "10.0.1" gives "10.0".
        return CurrentVersion.Substring(0, ReleaseEnd());
    }

    private int ReleaseEnd()
    {
        var dot = CurrentVersion.IndexOf('.');
        var end = dot < 0 ? -1 : CurrentVersion.IndexOf('.', dot + 1);
        return end < 0 ? CurrentVersion.Length : end;
    }

    public string GetVersion()
    {
        // Takes the rest from the second dot, so "9.1.2" gives ".2".
        return CurrentVersion.Substring(ReleaseEnd());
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
