/*
 * These tests check a connected DALI layer in two ways: sniffed traffic reaches subscribers only
 * between StartSniffing and StopSniffing, and AbortCommunication drops a queued write and notifies
 * the device handler.
 */
using System;
using System.Threading.Tasks;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class SniffingTests : ManagerTestBase
    {
        [Fact]
        public void SniffedDataIsRelayedOnlyWhileSniffing()
        {
            var layer = InitConnected(CommType.CommTypeDali, Device("DALI USB", "COM3"));
            var node = Manager.GetNetworkLayout(CommType.CommTypeDali).Root;
            var sniffed = new TaskCompletionSource<SniffingDataEventArgs>();
            var count = 0;
            // The handler counts every event it receives. TrySetResult is used so that a second
            // event cannot throw on the completion source that is already finished.
            layer.SniffingDataEvent += (s, e) => { count++; sniffed.TrySetResult(e); };

            layer.StartSniffing();
            Manager.DataContainerWrite(node, 2, 0, new byte[] { 9 });
            var data = Await(sniffed);
            layer.StopSniffing();
            // The write after StopSniffing is awaited through its callback. Any sniff event it
            // raised would then already be counted when count is checked for 1.
            var after = new TaskCompletionSource<CommunicationMessage>();
            Manager.DataContainerWrite(node, 2, 0, new byte[] { 8 }, m => after.TrySetResult(m));
            Await(after);

            Assert.Equal(new byte[] { 9 }, data.Message.Data);
            Assert.Equal(Result.Ok, data.Feedback.Result);
            Assert.Equal(1, count);
        }

        [Fact]
        public void AbortEmptiesTheSendQueueAndTellsTheHandler()
        {
            var device = Device("DALI USB", "COM3");
            InitConnected(CommType.CommTypeDali, device);
            var node = Manager.GetNetworkLayout(CommType.CommTypeDali).Root;
            var read = new TaskCompletionSource<CommunicationMessage>();

            Manager.DataContainerWrite(node, 3, 0, new byte[] { 7 }, DateTime.Now.AddMilliseconds(200));
            Manager.AbortCommunication(true);
            // Reading back 0 rather than 7 shows that the queued write to container 3 was removed
            // by the abort and never applied.
            Manager.DataContainerRead(node, 3, 0, 1, DateTime.Now.AddMilliseconds(400), m => read.TrySetResult(m));

            Assert.Equal(new byte[] { 0 }, Await(read).Data);
            Assert.True(device.Aborted);
        }
    }
}
