/*
 * Fields are initialised per instance, so every test gets fresh device objects. The constructor
 * connects DALI before any test body runs. Root gives the layout's root node, and Node builds a
 * loose DALI node for a given address.
 */
using CommLayerInterface;
using NetworkLayout;
using Stubs;

namespace CommLayer.Tests
{
    /// <summary>
    /// Gives each test a connected DALI interface with one addressed and two unaddressed devices on its bus
    /// </summary>
    public abstract class DaliTestBase : ManagerTestBase
    {
        /// <summary>
        /// Random addresses 0x10, 0x20 and 0x30 are distinct, so scan results can be traced; they
        /// appear as 16, 32 and 48.
        /// </summary>
        protected readonly SimulatedDaliDevice Addressed = new SimulatedDaliDevice
        {
            RandomAddress = 0x30, ShortAddress = 0, Groups = { 1 }, SoftwareVersion = "1.2", DeviceType = DeviceInfo.LedDriver, Model = "LD-40"
        };
        protected readonly SimulatedDaliDevice First = new SimulatedDaliDevice { RandomAddress = 0x10 };
        protected readonly SimulatedDaliDevice Second = new SimulatedDaliDevice { RandomAddress = 0x20 };
        protected readonly DaliInterfaceDeviceStandIn Interface;

        protected DaliTestBase()
        {
            // All three devices share one bus. The interface offers the single pair DALI USB/COM3,
            // which connection lookups then select.
            Interface = new DaliInterfaceDeviceStandIn(new[] { Addressed, First, Second });
            Interface.Interfaces.Add(new System.Collections.Generic.KeyValuePair<string, string>("DALI USB", "COM3"));
            InitConnected(CommType.CommTypeDali, Interface);
        }

        protected NetworkNode Root => Manager.GetNetworkLayout(CommType.CommTypeDali).Root;

        protected static NetworkNode Node(byte address)
        {
            return new NetworkNode(ProtocolType.Dali) { Address = new DaliAddress(address) };
        }
    }
}
