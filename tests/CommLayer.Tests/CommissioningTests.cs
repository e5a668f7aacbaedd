/*
 * Exercises commissioning through CommissionProxy on the DaliTestBase bus, where one device sits
 * on short address 0 and two have none. Each test makes a fresh proxy on the shared manager and
 * subscribes before starting. It then blocks on a TaskCompletionSource that the done event
 * completes, which carries the result from the proxy's callback to the test thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class CommissioningTests : DaliTestBase
    {
        [Fact]
        public void UncommissionedDevicesGetTheLowestFreeAddresses()
        {
            var statuses = 0;

            // Address 0 is taken, so the two unaddressed devices get 1 and 2, with First receiving
            // 1. One status event is expected per commissioned device, two in total.
            var result = Commission(p => p.CommissionUncommissionedDevices(), p => p.CommissioningStatusEvent += (s, e) => statuses++);

            Assert.True(result.Success);
            Assert.Equal(new byte[] { 1, 2 }, result.ShortAddresses);
            Assert.Equal((byte?)1, First.ShortAddress);
            Assert.Equal(2, statuses);
        }

        [Fact]
        public void EachCommissioningReaddressesItsOwnDevices()
        {
            // The three runs share one bus. One device takes the lowest free address, 1. Address 0
            // plus the remaining uncommissioned device then gets 0 and 2, since 1 is still
            // occupied. Finally all three are readdressed to 0, 1 and 2, leaving Addressed on 2.
            Assert.Equal(new byte[] { 1 }, Commission(p => p.CommissionSingleDevice()).ShortAddresses);
            Assert.Equal(new byte[] { 0, 2 }, Commission(p => p.CommissionUncommissionedDevicesAndDevicesOnShortAddress(new List<byte> { 0 })).ShortAddresses);
            Assert.Equal(new byte[] { 0, 1, 2 }, Commission(p => p.CommissionAllDevices()).ShortAddresses);
            Assert.Equal((byte?)2, Addressed.ShortAddress);
        }

        [Fact]
        public void DevicesAreInitialisedAndIdentifiedBeforeInitDone()
        {
            var proxy = new CommissionProxy(Manager);
            var done = new TaskCompletionSource<bool>();
            // Identified is read at the moment init finishes, so the assertion proves
            // identification happened before DeviceInitDone was raised.
            proxy.DeviceInitDone += (s, e) => done.TrySetResult(Addressed.Identified);

            proxy.InitAndIdentifyDevices(new Dictionary<byte, bool> { [0] = true }, Root);

            Assert.True(Await(done));
            Assert.True(proxy.AbortCommissioning());
            Assert.True(proxy.AbortCommissioningSupported());
        }

        /// <summary>
        /// DaliTestBase starts already connected. CommissioningDone is hooked before start runs so
        /// that an early result is not missed, and subscribe lets a test attach its own handlers at
        /// that same point. If start returns false the test fails before it waits.
        /// </summary>
        private CommissioningResultEventArgs Commission(Func<CommissionProxy, bool> start, Action<CommissionProxy> subscribe = null)
        {
            var proxy = new CommissionProxy(Manager);
            var done = new TaskCompletionSource<CommissioningResultEventArgs>();
            proxy.CommissioningDone += (s, e) => done.TrySetResult(e);
            subscribe?.Invoke(proxy);

            Assert.True(start(proxy));
            return Await(done);
        }
    }
}
