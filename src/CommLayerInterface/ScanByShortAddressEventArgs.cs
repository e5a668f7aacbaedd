using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of a scan by short address
    /// </summary>
    public class ScanByShortAddressEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public ScanByShortAddressEventArgs(DiscoveredDevices discoveredDevices, bool success)
        {
            DiscoveredDevices = discoveredDevices;
            Success = success;
        }

        /// <summary>
        /// Gets the devices found
        /// </summary>
        public DiscoveredDevices DiscoveredDevices { get; }

        /// <summary>
        /// Gets whether the scan succeeded
        /// </summary>
        public bool Success { get; }
    }
}
