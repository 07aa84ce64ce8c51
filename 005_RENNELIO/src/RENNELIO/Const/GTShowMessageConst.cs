namespace RENNELIO.Const
{
    /// <summary>
    /// The show message type.
    /// </summary>
    public enum GTShowMessageConst
    {
        /// <summary>
        /// No message.
        /// </summary>
        None = 0,

        /// <summary>
        /// default message.
        /// </summary>
        Default = 1

    }

}
