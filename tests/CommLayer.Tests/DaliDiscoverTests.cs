/*
 * Drives DaliDiscoverProxy against the DaliTestBase bus: first a short-address scan, then scans
 * that commission devices, then initialisation. The proxy is created once per test on the shared
 * manager. Each asynchronous result is awaited through a TaskCompletionSource filled by the
 * matching Done event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class DaliDiscoverTests : DaliTestBase
    {
        private readonly DaliDiscoverProxy _proxy;

        public DaliDiscoverTests()
        {
            _proxy = new DaliDiscoverProxy(Manager);
        }

        [Fact]
        public void ScanByShortAddressCountsTheDevicesOnEachAddress()
        {
            var done = new TaskCompletionSource<ScanByShortAddressEventArgs>();
            _proxy.ScanByShortAddressDone += (s, e) => done.TrySetResult(e);

            _proxy.ScanByShortAddress();
            var result = Await(done);

            Assert.True(result.Success);
            // Only address 0 holds a device. First and Second both lack a short address, so the
            // count without an address is Multiple, not One.
            Assert.Equal(new Dictionary<byte, NumberOfDevices> { [0] = NumberOfDevices.One }, result.DiscoveredDevices.Devices);
            Assert.Equal(NumberOfDevices.Multiple, result.DiscoveredDevices.WithoutShortAddress);
        }

        [Fact]
        public void ScansCommissionOnTheCustomAddressThenTheSingleDeviceLeft()
        {
            var random = new TaskCompletionSource<ScanByRandomAddressAndCommissionEventArgs>();
            var single = new TaskCompletionSource<ScanSingleDeviceAndCommissionEventArgs>();
            var initialised = new TaskCompletionSource<bool>();
            _proxy.ScanByRandomAddressAndCommissionDone += (s, e) => random.TrySetResult(e);
            _proxy.ScanSingleDeviceAndCommissionDone += (s, e) => single.TrySetResult(e);
            // Identified is read when init finishes, which proves identification comes first.
            // Since only address 40 is initialised, this also ties address 40 to First.
            _proxy.DeviceInitDone += (s, e) => initialised.TrySetResult(First.Identified);

            _proxy.ScanByRandomAddressAndCommission(40);
            // The device already on 0 is reported as not commissioned (false), and one unaddressed
            // device is commissioned on the requested address 40. The one device still left then
            // gets the lowest free address, 1.
            Assert.Equal(new Dictionary<byte, bool> { [0] = false, [40] = true }, Await(random).ShortAddresses);
            _proxy.ScanSingleDeviceAndCommission();
            Assert.Equal((byte?)1, Await(single).ShortAddress);
            _proxy.InitAndIdentifyDevices(new Dictionary<byte, bool> { [40] = true }, Root);

            Assert.True(Await(initialised));
            Assert.True(_proxy.AbortScanSupported());
            Assert.True(_proxy.AbortScan());
        }
    }
}
