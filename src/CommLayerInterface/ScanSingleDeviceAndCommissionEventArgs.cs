using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of a scan for a single device
    /// </summary>
    public class ScanSingleDeviceAndCommissionEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public ScanSingleDeviceAndCommissionEventArgs(byte? shortAddress, bool success)
        {
            ShortAddress = shortAddress;
            Success = success;
        }

        /// <summary>
        /// Gets the short address given
        /// </summary>
        public byte? ShortAddress { get; }

        /// <summary>
        /// Gets whether the scan succeeded
        /// </summary>
        public bool Success { get; }
    }
}
