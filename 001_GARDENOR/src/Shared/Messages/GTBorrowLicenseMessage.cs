using Shared.DApp.Generic;

namespace Shared.Messages
{
    // ReSharper disable once InconsistentNaming

    /// <summary>
    /// Tell a license that someone wants to borrow some licenses
    /// </summary>
    public class GTBorrowLicenseMessage
    {
        /// <summary>
        /// Days is a double, so fractional days pass through.
        /// </summary>
        public double Days { get; }
        public IGTLicenseContext Lc { get; }

        public GTBorrowLicenseMessage(double days, IGTLicenseContext lc)
        {
            Days = days;
            Lc = lc;
        }
    }
}
