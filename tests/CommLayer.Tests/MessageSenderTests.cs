/*
 * Tests MessageSender's scheduling and cancelling against a connected device, and DataCollector's
 * one-shot response handlers. Each sender test sets Running to false at the end to stop the
 * sender's processing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class MessageSenderTests : ManagerTestBase
    {
        [Fact]
        public void MessagesLeaveByScheduleTimeAndCancelledOnesStay()
        {
            var device = Device("DALI USB", "COM3");
            device.Connect();
            var sent = new List<int>();
            var done = new CountdownEvent(2);
            // The device raises MessageReceivedEvent once per sent message. The countdown of 2
            // waits for exactly the two messages that are not cancelled.
            device.MessageReceivedEvent += (s, e) => { sent.Add(device.GetLastMessage().TransactionId); done.Signal(); };
            var sender = new MessageSender(device);
            var start = DateTime.Now;
            var cancelled = Message(3, start.AddMilliseconds(250));

            // Messages are queued as 1 at 300 ms, 3 at 250 ms and 2 at 200 ms. Message 3 is
            // cancelled before its time, so the output is 2 then 1: order follows ScheduleTime,
            // not queue order.
            sender.Send(Message(1, start.AddMilliseconds(300)));
            sender.Send(cancelled);
            sender.Send(Message(2, start.AddMilliseconds(200)));
            sender.CancelSend(cancelled);

            Assert.True(done.Wait(Timeout));
            sender.Running = false;
            Assert.Equal(new[] { 2, 1 }, sent);
        }

        [Fact]
        public void AbortTakesOutEveryMessage()
        {
            var sender = new MessageSender(Device());
            // Schedule times an hour or more ahead keep both messages queued when Abort runs.
            sender.Send(Message(1, DateTime.Now.AddHours(1)));
            sender.Send(Message(2, DateTime.Now.AddHours(2)));

            sender.Abort();

            Assert.Equal(0, sender.MessageCount());
            sender.Running = false;
        }

        [Fact]
        public void CollectorCallsTransactionHandlerOnceThenForgetsIt()
        {
            var collector = new DataCollector();
            var calls = new List<CommunicationMessage>();
            // Two handlers are registered for transaction 5. Only one call is expected in total:
            // the first answer reaches the first handler, the throwing handler does not break the
            // test, and the repeated answer adds nothing.
            collector.NotifyOnResponse(5, calls.Add);
            collector.NotifyOnResponse(5, m => throw new InvalidOperationException());
            var answer = Message(5, DateTime.Now);

            collector.MessageReceived(answer);
            collector.MessageReceived(answer);

            Assert.Equal(new[] { answer }, calls);
        }

        private static CommunicationMessage Message(int transactionId, DateTime scheduleTime)
        {
            return new CommunicationMessage
            {
                Type = MessageType.Read,
                Node = new NetworkLayout.NetworkNode(NetworkLayout.ProtocolType.Dali),
                NrOfBytes = 1,
                TransactionId = transactionId,
                ScheduleTime = scheduleTime
            };
        }
    }
}
