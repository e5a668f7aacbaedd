/*
 * Tests run a CommInitializationProxy on the shared Manager against Root. Each Done event's
 * Success flag goes into a TaskCompletionSource, and Await reads it back. The first test walks the
 * whole order: user-action check, initialise, finalise. The second test checks that aborting DALI
 * makes initialisation required again.
 */
using System.Threading.Tasks;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class CommInitializationTests : DaliTestBase
    {
        [Fact]
        public void CommunicationIsInitialisedAndFinalised()
        {
            var proxy = new CommInitializationProxy(Manager);
            var initialised = new TaskCompletionSource<bool>();
            var finalised = new TaskCompletionSource<bool>();
            // TrySetResult keeps the first result, so a repeated event cannot throw.
            proxy.CommInitializationDone += (s, e) => initialised.TrySetResult(e.Success);
            proxy.CommFinalizationDone += (s, e) => finalised.TrySetResult(e.Success);

            Assert.True(proxy.InitializationRequiresUserAction(Root, out var header, out _));
            Assert.Equal("Power supply", header);
            Assert.True(proxy.InitializationRequired(Root));
            proxy.InitializeCommunication(Root, ReadWriteStatus.Write);
            Assert.True(Await(initialised));
            // A finished initialisation clears the requirement that was asserted just before it.
            Assert.False(proxy.InitializationRequired(Root));
            proxy.FinalizeCommunication(Root);
            Assert.True(Await(finalised));
            Assert.True(proxy.AbortInitializationSupported(Root));
        }

        [Fact]
        public void AbortedInitialisationIsRequiredAgain()
        {
            var proxy = new CommInitializationProxy(Manager);
            var initialised = new TaskCompletionSource<bool>();
            proxy.CommInitializationDone += (s, e) => initialised.TrySetResult(e.Success);
            proxy.InitializeCommunication(Root, ReadWriteStatus.Read);
            // Waiting first means the abort acts on a finished initialisation, not one still
            // running.
            Await(initialised);

            proxy.AbortInitialization(CommType.CommTypeDali);

            Assert.True(proxy.InitializationRequired(Root));
        }
    }
}
