/*
 * Drives NetworkBuilderProxy on the DaliTestBase bus and records every event as name, result and
 * data, in order. A single list assertion then checks the whole sequence. ScanArea reports three
 * devices, and joins report the random addresses 0x30, 0x10 and 0x20 as 48, 16 and 32.
 */
using System;
using System.Collections.Generic;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using NetworkLayout;
using Utility.EventArgs;
using Xunit;

namespace CommLayer.Tests
{
    public class NetworkBuilderTests : DaliTestBase
    {
        private readonly NetworkBuilderProxy _proxy;
        private readonly List<string> _events = new List<string>();

        public NetworkBuilderTests()
        {
            _proxy = new NetworkBuilderProxy(Manager);
            _proxy.AreaScanned += (s, e) => Record("scanned", e);
            _proxy.DeviceJoined += (s, e) => Record("joined", e);
            _proxy.NetworkClosed += (s, e) => Record("closed", e);
            _proxy.DeviceAdded += (s, e) => Record("added", e);
            _proxy.DeviceRemoved += (s, e) => Record("removed", e);
            _proxy.AddedToOpenNetwork += (s, e) => _events.Add($"open {e.Result} {e.CurrentStep}");
            _proxy.UpdateWaitForm += (s, e) => _events.Add("wait " + e.Value);
        }

        [Fact]
        public void DevicesJoinAnOpenedNetworkAndMoveBetweenNetworks()
        {
            // Each call's events must be recorded before the next call, so the expected order
            // follows the call order. OpenNetwork on network 5 alone yields three joins and a
            // close, and the new network for device 0 is numbered 6.
            _proxy.ScanArea(Root);
            _proxy.OpenNetwork(Node(5));
            _proxy.AddToNewNetwork(Node(0));
            _proxy.AddToOpenNetwork(Node(0));
            _proxy.AddToNetwork(Node(0), Node(9));
            _proxy.RemoveFromNetwork(Node(0), Node(9));

            Assert.Equal(new[]
            {
                "scanned True 3", "joined True 48", "joined True 16", "joined True 32", "closed True 3", "added True 6",
                "wait Device 0 joins network 5", "open True Joined", "added True 9", "removed True "
            }, _events);
            // Removal leaves device 0 in no network, while First is expected to stay in network 5.
            Assert.Null(Addressed.Network);
            Assert.Equal(5, First.Network);
        }

        [Fact]
        public void NullNodesAndNodesOfDifferentTypesAreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => _proxy.OpenNetwork(null));
            Assert.Throws<ArgumentNullException>(() => _proxy.RemoveFromNetwork(Node(0), null));

            // A TCP node is not refused by an exception. Instead a removed event arrives with
            // result False and no data.
            _proxy.RemoveFromNetwork(Node(0), new NetworkNode(ProtocolType.TCP));

            Assert.Equal(new[] { "removed False " }, _events);
        }

        private void Record(string name, ResultEventArgs args)
        {
            // Null Data interpolates as nothing, which gives the trailing space in "removed True
            // ".
            _events.Add($"{name} {args.Result} {args.Data}");
        }
    }
}
