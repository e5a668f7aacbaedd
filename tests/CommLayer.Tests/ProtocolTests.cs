/*
 * Tests protocol set-up on the manager: each initialised type gets a layer and a network layout
 * with its own root. Switching raises CommunicationTypeChanged only on an actual change.
 * StopServices disconnects and forgets every protocol, and uninitialised types are refused with an
 * error that names them.
 */
using System;
using CommLayerInterface;
using NetworkLayout;
using Xunit;

namespace CommLayer.Tests
{
    public class ProtocolTests : ManagerTestBase
    {
        [Fact]
        public void ProtocolsGetLayersAndLayoutsAndAreForgottenOnStop()
        {
            var dali = Device("DALI USB", "COM3");
            Manager.InitProtocol(CommType.CommTypeLan, Device());
            Manager.InitProtocol(CommType.CommTypeDmx, Device());
            Manager.InitProtocol(CommType.CommTypeDali, dali);
            Manager.SwitchToProtocol(CommType.CommTypeLan);
            var changes = 0;
            var seen = CommType.NotDefined;
            // The handler is attached after switching to LAN, so only the switch to DALI is
            // counted, and the repeated switch to DALI raises nothing.
            Manager.CommunicationTypeChanged += (s, e) => { changes++; seen = Manager.CurrentCommType; };

            var layer = Manager.SwitchToProtocol(CommType.CommTypeDali);
            Manager.SwitchToProtocol(CommType.CommTypeDali);
            layer.Connect();

            Assert.Equal(1, changes);
            Assert.Equal(CommType.CommTypeDali, seen);
            // GetCurrentCommunicationLayer must return the same layer instance that
            // SwitchToProtocol returned.
            Assert.Same(layer, Manager.GetCurrentCommunicationLayer);
            Assert.Equal(CommType.CommTypeDali, Manager.CurrentCommType);
            Assert.Same(dali, Manager.GetCommunicationHandler(CommType.CommTypeDali));
            // The handler is reachable both by CommType and by the node protocol type that maps to
            // it.
            Assert.Same(dali, Manager.GetCommunicationHandler(ProtocolType.Dali));
            var lanRoot = Manager.GetNetworkLayout(CommType.CommTypeLan).Root;
            Assert.Equal(ProtocolType.TCP, lanRoot.Type);
            // With no address given, the LAN root takes 167. LanRootTakesCustomAddress passes 12
            // instead.
            Assert.Equal(167, lanRoot.Address.Value);
            var dmxRoot = Manager.GetNetworkLayout(CommType.CommTypeDmx).Root;
            Assert.Equal(ProtocolType.DMX, dmxRoot.Type);
            // The DMX root holds the broadcast address instance itself, so it is checked by
            // reference.
            Assert.Same(DMXAddress.BroadCastAddress, dmxRoot.Address);
            var daliRoot = Manager.GetNetworkLayout(CommType.CommTypeDali).Root;
            Assert.Equal(ProtocolType.Dali, daliRoot.Type);
            Assert.False(daliRoot.SupportsMemoryBanks);

            Manager.StopServices();

            Assert.False(dali.Connected);
            Assert.Null(Manager.GetNetworkLayout(CommType.CommTypeDali));
            // After StopServices, DALI is treated like a type that was never initialised.
            Assert.Throws<ArgumentOutOfRangeException>(() => Manager.SwitchToProtocol(CommType.CommTypeDali));
        }

        [Fact]
        public void LanRootTakesCustomAddress()
        {
            Manager.InitProtocol(CommType.CommTypeLan, Device(), 12);

            Assert.Equal(12, Manager.GetNetworkLayout(CommType.CommTypeLan).Root.Address.Value);
        }

        [Fact]
        public void TypeNeverInitialisedIsRefusedByName()
        {
            // Both messages must contain the enum member's name, so a caller can tell which type
            // was not initialised.
            var switchError = Assert.Throws<ArgumentOutOfRangeException>(() => Manager.SwitchToProtocol(CommType.CommTypeDmx));
            var handlerError = Assert.Throws<ArgumentOutOfRangeException>(() => Manager.GetCommunicationHandler(CommType.CommTypeFtdi));

            Assert.Contains(nameof(CommType.CommTypeDmx), switchError.Message);
            Assert.Contains(nameof(CommType.CommTypeFtdi), handlerError.Message);
        }
    }
}
