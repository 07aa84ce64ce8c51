/*
 * Message carrying whether the save button should be active or inactive.
 */
namespace Shared.Messages
{
    internal class GTChangeSaveButtonStatusMessage
    {
        public bool IsActive { get; }

        public GTChangeSaveButtonStatusMessage(bool isActive)
        {
            IsActive = isActive;
        }
    }
}
