/*
 * Enumerates message display modes, with None as zero and Default as one.
 */
namespace RENNELIO.Const
{
    public enum GTShowMessageConst
    {
        None = 0,
        Default = 1
    };
}
