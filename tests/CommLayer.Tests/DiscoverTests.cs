/*
 * Runs discovery on the root, then identification of address 0, through DiscoverProxy. Each Done
 * event is awaited before the next step. One status event is expected per operation, and the
 * device on address 0 must end up identified.
 */
using System.Threading.Tasks;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class DiscoverTests : DaliTestBase
    {
        [Fact]
        public void AddressedDevicesAreDiscoveredAndIdentified()
        {
            var proxy = new DiscoverProxy(Manager);
            var discovered = new TaskCompletionSource<Status>();
            var identified = new TaskCompletionSource<Status>();
            var statuses = 0;
            proxy.DiscoverStatusEvent += (s, e) => statuses++;
            proxy.IdentifyStatusEvent += (s, e) => statuses++;
            proxy.DiscoveryDone += (s, e) => discovered.TrySetResult(e.Status);
            proxy.IdentifyDone += (s, e) => identified.TrySetResult(e.Status);

            proxy.Discover(Root);
            Assert.Equal(Status.Success, Await(discovered));
            proxy.Identify(Node(0));
            Assert.Equal(Status.Success, Await(identified));

            Assert.Equal(2, statuses);
            Assert.True(Addressed.Identified);
            Assert.True(proxy.AbortSupported());
            Assert.True(proxy.AbortDiscover());
            Assert.True(proxy.AbortIdentify());
        }
    }
}
