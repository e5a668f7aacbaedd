using System;
using System.Collections.Generic;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of a commissioning, with the short addresses given
    /// </summary>
    public class CommissioningResultEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public CommissioningResultEventArgs(bool success, List<byte> shortAddresses)
        {
            Success = success;
            ShortAddresses = shortAddresses;
        }

        /// <summary>
        /// Gets whether the commissioning succeeded
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Gets the short addresses given
        /// </summary>
        public List<byte> ShortAddresses { get; }
    }
}
