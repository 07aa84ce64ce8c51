/// <summary>
/// Holds two internal constant version strings for the Fody weaver and Costura.
/// </summary>
class ProcessedByFody
{
    internal const string FodyVersion = "3.3.2.0";
    internal const string Costura = "3.2.0.0";
}
