namespace GARDENOR.License
{
    /// <summary>
    /// A license context that is checked against a FlexLM license.
    /// </summary>
    public interface IGTHasFlexLicense
    {
    }
}
