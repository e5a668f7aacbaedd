using System;
using System.Collections.Generic;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of a scan by random address: each short address, true where it was given by the scan
    /// </summary>
    public class ScanByRandomAddressAndCommissionEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public ScanByRandomAddressAndCommissionEventArgs(Dictionary<byte, bool> shortAddresses, bool success)
        {
            ShortAddresses = shortAddresses;
            Success = success;
        }

        /// <summary>
        /// Gets the short addresses
        /// </summary>
        public Dictionary<byte, bool> ShortAddresses { get; }

        /// <summary>
        /// Gets whether the scan succeeded
        /// </summary>
        public bool Success { get; }
    }
}
