/*
 * Two licence kinds with implicit values Genius 0 and Ptc 1, so reordering the members changes
 * their numbers.
 */
namespace GARDENOR.Shared.Lics
{
    public enum GTLicType
    {
        Genius,
        Ptc
    }
}
