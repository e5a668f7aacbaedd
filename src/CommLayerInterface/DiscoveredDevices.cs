using System.Collections.Generic;

namespace CommLayerInterface
{
    /// <summary>
    /// Devices found by a scan: how many answer on each short address, and how many have none
    /// </summary>
    public class DiscoveredDevices
    {
        /// <summary>
        /// Creates the value
        /// </summary>
        public DiscoveredDevices(Dictionary<byte, NumberOfDevices> devices, NumberOfDevices withoutShortAddress)
        {
            Devices = devices;
            WithoutShortAddress = withoutShortAddress;
        }

        /// <summary>
        /// Gets how many devices answer on each short address
        /// </summary>
        public Dictionary<byte, NumberOfDevices> Devices { get; }

        /// <summary>
        /// Gets how many devices have no short address
        /// </summary>
        public NumberOfDevices WithoutShortAddress { get; }
    }
}
