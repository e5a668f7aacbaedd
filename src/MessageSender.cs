/*
 * Keeps outgoing messages in a list ordered by schedule time and sends them from a background
 * worker that the constructor starts. Send inserts under a lock. The worker checks the head,
 * removes it once its time has passed, and passes it to the handler outside the lock. A wait/pulse
 * object parks the worker when the list is empty or Pause is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommLayerInterface;
using Utility;

namespace CommLayer
{
    public class MessageSender
    {
        private readonly LinkedList<CommunicationMessage> _messageList;
        private readonly ICommHandler _commHandler;
        private readonly WaitPulse _waitPulse;
        private bool _run;

        public MessageSender(ICommHandler handler)
        {
            _messageList = new LinkedList<CommunicationMessage>();
            _waitPulse = new WaitPulse();
            _run = true;
            _commHandler = handler;
            // The worker starts here, so every field must already be set before this call.
            Threading.ThreadedExecution(Start);
        }

        public bool Running
        {
            get { return _run; }
            set
            {
                _run = value;
                // Wakes a parked worker so it re-reads _run; setting false ends the loop at the
                // next check.
                _waitPulse.Pulse();
            }
        }

        public bool Pause { get; set; }

        public int MessageCount()
        {
            lock (_messageList)
            {
                return _messageList.Count;
            }
        }

        public void Start()
        {
            while (_run)
            {
                var empty = false;
                lock (_messageList)
                {
                    empty = !_messageList.Any();
                }

                if (!empty)
                {
                    CommunicationMessage sendMessage = null;
                    var send = false;
                    lock (_messageList)
                    {
                        // Checked again because Abort or CancelSend may have emptied the list
                        // between the two locks.
                        if (_messageList.Any())
                        {
                            sendMessage = _messageList.First();
                            // A head that is not yet due stays queued, and the loop polls again
                            // after Sleep(0).
                            if (DateTime.Now.Ticks >= sendMessage.ScheduleTime.Ticks)
                            {
                                _messageList.RemoveFirst();
                                send = true;
                            }
                        }
                    }

                    if (send)
                    {
                        _commHandler.Send(sendMessage);
                    }
                }
                else
                {
                    _waitPulse.Wait();
                }

                Thread.Sleep(0);
                if (!Pause)
                {
                    continue;
                }

                // While Pause is set, the worker blocks here after each pass until something
                // pulses it.
                _waitPulse.Wait();
            }
        }

        public void Send(CommunicationMessage sendMessage)
        {
            lock (_messageList)
            {
                // Finds the first entry scheduled strictly later, so equal times keep arrival
                // order; with times 10 and 20, a new 20 is appended and a new 15 goes before 20.
                for (var i = 0; i < _messageList.Count; i++)
                {
                    var schedule = sendMessage.ScheduleTime;
                    if (schedule.Ticks >= _messageList.ElementAt(i).ScheduleTime.Ticks)
                    {
                        continue;
                    }

                    var node = _messageList.Find(_messageList.ElementAt(i));
                    if (node != null)
                    {
                        _messageList.AddBefore(node, sendMessage);
                    }
                    return;
                }

                if (_messageList.Count == 0)
                {
                    _messageList.AddFirst(sendMessage);
                    // Only the empty-list case pulses, which wakes a worker waiting on an empty
                    // queue.
                    _waitPulse.Pulse();
                    return;
                }

                _messageList.AddLast(sendMessage);
            }
        }

        public void Abort()
        {
            Pause = true;
            lock (_messageList)
            {
                _messageList.Clear();
            }
            Pause = false;
        }

        public void CancelSend(CommunicationMessage message)
        {
            lock (_messageList)
            {
                _messageList.Remove(message);
            }
        }
    }
}
