namespace Shared.Messages
{
    /// <summary>
    /// Changed configuration value
    /// </summary>
    /// <remarks>
    /// Pls note: Do not use Base Message here, since it should be sent with the static object from itself
    /// </remarks>
    internal class GTConfigChangeMessage
    {
        /// <summary>
        /// Carries the key with both values, so receivers can compare old and new.
        /// </summary>
        public string Key { get; }
        public string NewValue { get; }
        public string OldValue { get; }

        /// <inheritdoc />
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newValue"></param>
        /// <param name="oldValue"></param>
        public GTConfigChangeMessage(string key, string newValue, string oldValue)
        {
            Key = key;
            NewValue = newValue;
            OldValue = oldValue;
        }
    }
}
