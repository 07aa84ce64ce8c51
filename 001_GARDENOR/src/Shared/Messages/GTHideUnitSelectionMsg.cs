namespace Shared.Messages
{
    /// <summary>
    /// The unit selection is hidden.
    /// </summary>
    public class GTHideUnitSelectionMsg
    {
    }
}
