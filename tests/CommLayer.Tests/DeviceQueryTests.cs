/*
 * Queries single devices on the DaliTestBase bus through several proxies and checks that each
 * answer comes from the device the node addresses. The events are inspected right after each call,
 * so these proxies must answer before returning.
 */
using System.Collections.Generic;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using NetworkLayout;
using Xunit;

namespace CommLayer.Tests
{
    public class DeviceQueryTests : DaliTestBase
    {
        [Fact]
        public void NetworkStatusIsCheckedOnTheBus()
        {
            var proxy = new DaliSettingsProxy(Manager);
            var results = new List<Result>();
            proxy.NetworkStatusChecked += (s, e) => results.Add(e.Result);

            proxy.CheckNetworkSatus(Root);
            // Taking away the short address of the only addressed device makes the second check
            // fail with InvalidState.
            Addressed.ShortAddress = null;
            proxy.CheckNetworkSatus(Root);

            Assert.Equal(new[] { Result.Ok, Result.InvalidState }, results);
        }

        [Fact]
        public void DeviceInfoIsThatOfTheAddressedDevice()
        {
            var proxy = new DeviceInfoProxy(Manager);
            StringEventArgs version = null;
            DeviceInfoEventArgs info = null;
            proxy.SwVersionReturned += (s, e) => version = e;
            proxy.DeviceInfoReturned += (s, e) => info = e;

            proxy.GetSoftwareVersion(Node(0));
            proxy.GetDeviceInfo(Node(0));

            // The expected values are the fields set on Addressed in DaliTestBase.
            Assert.Equal(("1.2", true), (version.Value, version.Result));
            Assert.Equal((DeviceInfo.LedDriver, true, "LD-40"), (info.Type, info.Result, info.ModelIdentifier));
        }

        [Fact]
        public void MemoryBanksToWriteAreTheHandlersAnswer()
        {
            var proxy = new DirtyBytesProxy(Manager);

            Assert.True(proxy.DirtyBytesSupported(Node(0)));
            // Here the first list's banks all lie within the second list, and the call is
            // accepted. Bank 4 lies outside {1} and is answered with InvalidState.
            Assert.Equal(Result.Ok, proxy.SetMemorybanksToWrite(Node(0), new List<ushort> { 1, 2 }, new List<ushort> { 1, 2, 3 }));
            Assert.Equal(Result.InvalidState, proxy.SetMemorybanksToWrite(Node(0), new List<ushort> { 4 }, new List<ushort> { 1 }));
        }

        [Fact]
        public void PowerSupplyIsSwitchedOn()
        {
            // The request must reach the interface object, which records it in PowerSupplyOn.
            new CommunicationInterfaceProxy(Manager).EnablePowerSupply(Root);

            Assert.True(Interface.PowerSupplyOn);
        }
    }
}
