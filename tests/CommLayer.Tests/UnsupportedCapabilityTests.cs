/*
 * These tests check that the DALI capability proxies built on the Manager report failure, empty or
 * default answers for operations the layer does not support. Each test attaches handlers that
 * append strings to _events. It then makes the calls and compares the whole log in firing order.
 * Boolean queries are joined with || so that one Assert.False covers all of them. Because of
 * short-circuiting, the first true result fails the assert and skips the remaining calls. xUnit
 * builds a new instance for each Fact, so every test starts with an empty log and a fresh
 * connected node.
 */
using System;
using System.Collections.Generic;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using NetworkLayout;
using Xunit;

namespace CommLayer.Tests
{
    public class UnsupportedCapabilityTests : ManagerTestBase
    {
        /// <summary>
        /// This is the ordered log of event descriptions. The assertions compare it element by
        /// element, so both the order and the exact text matter.
        /// </summary>
        private readonly List<string> _events = new List<string>();
        private readonly NetworkNode _node;

        /// <summary>
        /// The constructor runs before every test. It connects a DALI device and takes the root of
        /// the network layout as the node that all proxy calls target.
        /// </summary>
        public UnsupportedCapabilityTests()
        {
            InitConnected(CommType.CommTypeDali, Device("DALI USB", "COM3"));
            _node = Manager.GetNetworkLayout(CommType.CommTypeDali).Root;
        }

        [Fact]
        public void CommissioningAndDiscoveryAnswerFailed()
        {
            var commission = new CommissionProxy(Manager);
            var discover = new DiscoverProxy(Manager);
            var daliDiscover = new DaliDiscoverProxy(Manager);
            commission.DeviceInitDone += (s, e) => _events.Add("init done");
            discover.DiscoveryDone += (s, e) => _events.Add("discovered " + e.Status);
            discover.IdentifyDone += (s, e) => _events.Add("identified " + e.Status);
            daliDiscover.ScanByShortAddressDone += (s, e) => _events.Add($"short {e.DiscoveredDevices.Devices.Count} {e.Success}");
            daliDiscover.ScanByRandomAddressAndCommissionDone += (s, e) => _events.Add($"random {e.ShortAddresses.Count} {e.Success}");
            daliDiscover.ScanSingleDeviceAndCommissionDone += (s, e) => _events.Add($"single {e.ShortAddress} {e.Success}");
            daliDiscover.DeviceInitDone += (s, e) => _events.Add("dali init done");

            Assert.False(commission.CommissionSingleDevice() || commission.CommissionAllDevices() || commission.CommissionUncommissionedDevices()
                || commission.CommissionUncommissionedDevicesAndDevicesOnShortAddress(new List<byte>()) || commission.AbortCommissioning()
                || commission.AbortCommissioningSupported() || discover.AbortSupported() || discover.AbortDiscover() || daliDiscover.AbortScan());
            // The log is compared right after these calls with no waiting. Each completion event
            // must therefore fire before its call returns, in the same order as the calls.
            commission.InitAndIdentifyDevices(new Dictionary<byte, bool>(), _node);
            discover.Discover(_node);
            discover.Identify(_node);
            daliDiscover.ScanByShortAddress();
            daliDiscover.ScanByRandomAddressAndCommission();
            daliDiscover.ScanSingleDeviceAndCommission();
            daliDiscover.InitAndIdentifyDevices(new Dictionary<byte, bool>(), _node);

            // The double space in "single  False" expects ShortAddress to format as an empty
            // string. The Dictionary and List arguments are empty and produce no extra entries.
            Assert.Equal(new[]
            {
                "init done", "discovered Error", "identified Error", "short 0 False", "random 0 False", "single  False", "dali init done"
            }, _events);
        }

        [Fact]
        public void NetworkBuildingAndGroupingAnswerFailed()
        {
            var builder = new NetworkBuilderProxy(Manager);
            var grouping = new GroupingProxy(Manager);
            builder.AreaScanned += (s, e) => _events.Add("scanned " + e.Result);
            builder.NetworkClosed += (s, e) => _events.Add("closed " + e.Result);
            builder.DeviceAdded += (s, e) => _events.Add("added " + e.Result);
            // CurrentStep is logged so the test can check that AddToOpenNetwork reports the
            // Failure step, not just a false result.
            builder.AddedToOpenNetwork += (s, e) => _events.Add($"open {e.Result} {e.CurrentStep}");
            builder.DeviceRemoved += (s, e) => _events.Add("removed " + e.Result);

            builder.ScanArea(_node);
            // OpenNetwork answers through NetworkClosed, which explains the "closed False" entry.
            // AddToNetwork later reuses DeviceAdded, so "added False" appears twice in the
            // expected log.
            builder.OpenNetwork(_node);
            builder.AddToNewNetwork(_node);
            builder.AddToOpenNetwork(_node);
            builder.AddToNetwork(_node, _node);
            builder.RemoveFromNetwork(_node, _node);

            Assert.Equal(new[] { "scanned False", "closed False", "added False", "open False Failure", "added False", "removed False" }, _events);
            Assert.False(builder.AbortScanAreaSupported() || grouping.QueryGroupsAllowed(_node) || grouping.AddToNewGroup(_node, _node, GroupType.Standard)
                || grouping.AddToGroup(_node, _node) || grouping.RemoveFromGroup(_node, _node) || grouping.MoveToGroup(_node, _node, _node)
                || grouping.RemoveGroup(_node, _node));
            // QueryGroups is the one grouping call that throws NotSupportedException. The other
            // grouping calls return false.
            Assert.Throws<NotSupportedException>(() => grouping.QueryGroups(_node));
        }

        [Fact]
        public void DeviceQueriesAnswerEmpty()
        {
            var firmware = new FirmwareUpdateProxy(Manager, CommType.CommTypeDali);
            var deviceInfo = new DeviceInfoProxy(Manager);
            var dirtyBytes = new DirtyBytesProxy(Manager);
            var initialization = new CommInitializationProxy(Manager);
            firmware.FirmwareUpdated += (s, e) => _events.Add("updated");
            deviceInfo.SwVersionReturned += (s, e) => _events.Add($"version '{e.Value}' {e.Result}");
            deviceInfo.DeviceInfoReturned += (s, e) => _events.Add($"info {e.Type} '{e.ModelIdentifier}' {e.Result}");
            initialization.CommInitializationDone += (s, e) => _events.Add("initialised " + e.Success);
            initialization.CommFinalizationDone += (s, e) => _events.Add("finalised " + e.Success);

            // UpdateFirmware raises no FirmwareUpdated event, so "updated" is missing from the
            // expected log.
            firmware.UpdateFirmware("firmware.bin");
            deviceInfo.GetSoftwareVersion(_node);
            deviceInfo.GetDeviceInfo(_node);
            initialization.InitializeCommunication(_node, ReadWriteStatus.Read);
            initialization.FinalizeCommunication(_node);

            // In the device-info entry, Type formats as Null and ModelIdentifier as an empty
            // string, with Result false.
            Assert.Equal(new[] { "version '' False", "info Null '' False", "initialised False", "finalised False" }, _events);
            Assert.False(firmware.FirmwareUpdateRequired() || firmware.FallbackInstalled("f") || firmware.InstallFallbackFlag("f")
                || dirtyBytes.DirtyBytesSupported(_node) || initialization.InitializationRequiresUserAction(_node, out _, out _)
                || initialization.InitializationRequired(_node) || initialization.AbortInitializationSupported(_node));
            // With empty bank lists, SetMemorybanksToWrite is expected to return the default
            // Result value.
            Assert.Equal(default(Result), dirtyBytes.SetMemorybanksToWrite(_node, new List<ushort>(), new List<ushort>()));
        }
    }
}
