// Stand-in for a device on a DALI bus, which is not here: the state the bus stand-in answers from.
using System.Collections.Generic;
using NetworkLayout;

namespace Stubs
{
    /// <summary>
    /// Simulated device on the DALI bus of DaliInterfaceDeviceStandIn
    /// </summary>
    public class SimulatedDaliDevice
    {
        public uint RandomAddress { get; set; }
        public byte? ShortAddress { get; set; }
        public List<byte> Groups { get; set; } = new List<byte>();
        public string SoftwareVersion { get; set; }
        public DeviceInfo DeviceType { get; set; }
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets whether the device was initialised and told to identify itself
        /// </summary>
        public bool Identified { get; set; }

        /// <summary>
        /// Gets or sets the network the device joined, null for none
        /// </summary>
        public int? Network { get; set; }
    }
}
