/*
 * Tests that data-container and command reads and writes are routed by node type to that
 * protocol's handler and answered through per-transaction callbacks. It also covers how nodes of
 * an unrouted or uninitialised protocol are refused.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommLayerInterface;
using NetworkLayout;
using Xunit;

namespace CommLayer.Tests
{
    public class DeviceDataTests : ManagerTestBase
    {
        [Fact]
        public void ReadGivesBackWhatWriteStoredToItsOwnTransaction()
        {
            InitConnected(CommType.CommTypeLan, Device("LAN", "10001"));
            var node = Manager.GetNetworkLayout(CommType.CommTypeLan).Root;
            var logged = new List<int>();
            // Logging may fire on another thread, so the list is locked both here and at the
            // assertion.
            Manager.Collector.Logging += m => { lock (logged) logged.Add(m.TransactionId); };
            var written = new TaskCompletionSource<CommunicationMessage>();
            var read = new TaskCompletionSource<CommunicationMessage>();
            var commandRead = new TaskCompletionSource<CommunicationMessage>();
            int readId = 0, commandReadId = 0;

            // Bytes 5 and 6 are written at offset 2. The read below at offset 1 with length 3
            // therefore sees the unwritten 0 followed by 5 and 6.
            Manager.DataContainerWrite(node, 7, 2, new byte[] { 5, 6 }, m => written.TrySetResult(m));
            // Command 4 stores byte 1 and command 9 stores byte 2, so reading in the order 9, 4
            // yields {2, 1}.
            Manager.CmdWrite(node, new[] { 4, 9 }, new byte[] { 1, 2 });
            // The last callback receives the transaction id given to the read. The test uses it to
            // match both the answer and the collector log.
            Manager.DataContainerRead(node, 7, 1, 3, DateTime.Now.AddMilliseconds(200), m => read.TrySetResult(m), id => readId = id);
            Manager.CmdRead(node, new[] { 9, 4 }, m => commandRead.TrySetResult(m), id => commandReadId = id);

            Assert.Equal(Result.Ok, Await(written).Result);
            var answer = Await(read);
            Assert.Equal(readId, answer.TransactionId);
            Assert.Equal(new byte[] { 0, 5, 6 }, answer.Data);
            var commandAnswer = Await(commandRead);
            Assert.Equal(commandReadId, commandAnswer.TransactionId);
            Assert.Equal(new byte[] { 2, 1 }, commandAnswer.Data);
            lock (logged)
            {
                Assert.Contains(readId, logged);
            }
        }

        [Fact]
        public void NodeOfUnroutedTypeIsRefused()
        {
            // A Control node has no routed protocol, so the call throws at once instead of
            // answering.
            var node = new NetworkNode(ProtocolType.Control);

            Assert.Throws<ArgumentException>(() => Manager.DataContainerRead(node, 1, 0, 1));
        }

        [Fact]
        public void NodeOfUninitialisedProtocolIsAnsweredInvalidState()
        {
            var answer = new TaskCompletionSource<CommunicationMessage>();

            // DALI is a known type but is never initialised in this test. The answer still comes
            // through the callback, with InvalidState.
            Manager.DataContainerRead(new NetworkNode(ProtocolType.Dali), 1, 0, 1, m => answer.TrySetResult(m));

            Assert.Equal(Result.InvalidState, Await(answer).Result);
        }
    }
}
