/*
 * Queues messages announced by an ICommHandler and raises MessageReceived for each one from a
 * background loop. The comm handler's event fetches GetLastMessage into the queue and pulses a
 * WaitPulse. The loop, handed to Threading.ThreadedExecution by the constructor, dequeues under
 * the same lock, or waits for a pulse while the queue is empty. Setting Running to false pulses as
 * well, so a waiting loop wakes, sees the flag and exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CommLayerInterface;
using Utility;

namespace CommLayer
{
    public class MessageReceiver
    {
        private readonly Queue<CommunicationMessage> _messageQue;
        private readonly WaitPulse _waitPulse;
        private readonly ICommHandler _commHandler;
        private bool _run;

        public MessageReceiver(ICommHandler commHandler)
        {
            _waitPulse = new WaitPulse();
            _run = true;
            _commHandler = commHandler;
            _commHandler.MessageReceivedEvent += MessageReceivedEvent;
            _messageQue = new Queue<CommunicationMessage>();
            Running = true;
            Threading.ThreadedExecution(Start);
        }

        public bool Running
        {
            get { return _run; }
            set
            {
                _run = value;
                // The pulse wakes a loop blocked in Wait so it rechecks _run at once.
                _waitPulse.Pulse();
            }
        }

        public void Start()
        {
            while (_run)
            {
                CommunicationMessage message = null;
                lock (_messageQue)
                {
                    if (_messageQue.Count > 0)
                    {
                        message = _messageQue.Dequeue();
                    }
                }

                if (message != null)
                {
                    // Each message goes to its own ThreadedExecution call, and the lambda captures
                    // this iteration's local message.
                    Threading.ThreadedExecution(() => OnMessageReceived(message));
                }
                else
                {
                    // With an empty queue, the loop blocks until MessageReceivedEvent or the
                    // Running setter pulses.
                    _waitPulse.Wait();
                }

                Thread.Sleep(0);
            }
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        private void MessageReceivedEvent(object sender, EventArgs eventArgs)
        {
            lock (_messageQue)
            {
                // Fetching and enqueuing inside the lock keeps the pair atomic with respect to the
                // dequeue in Start.
                var message = _commHandler.GetLastMessage();
                _messageQue.Enqueue(message);
            }

            _waitPulse.Pulse();
        }

        private void OnMessageReceived(CommunicationMessage message)
        {
            MessageReceived?.Invoke(this, new MessageReceivedEventArgs {Message = message});
        }
    }
}
