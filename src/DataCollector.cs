/*
 * Passes each incoming message to the Logging subscribers, then to a one-shot handler registered
 * for its TransactionId through NotifyOnResponse. Registration and lookup share one dictionary
 * under a lock, and a handler is removed as it is taken.
 */
using System.Collections.Generic;
using System.Linq;
using CommLayerInterface;

namespace CommLayer
{
    public class DataCollector
    {
        public delegate void DataChangedHandler(CommunicationMessage key);

        public delegate void LoggingHandler(CommunicationMessage message);

        private readonly Dictionary<int, DataChangedHandler> _handlers;

        public DataCollector()
        {
            _handlers = new Dictionary<int, DataChangedHandler>();
        }

        public event LoggingHandler Logging;

        public void MessageReceived(CommunicationMessage message)
        {
            Logging?.Invoke(message);

            DataChangedHandler handler = null;

            // The lookup and removal share one lock, so a handler fires at most once even if two
            // messages with the same TransactionId arrive together; it is invoked after the lock
            // is released.
            lock (_handlers)
            {
                if (_handlers.ContainsKey(message.TransactionId))
                {
                    handler = _handlers[message.TransactionId];
                    _handlers.Remove(message.TransactionId);
                }
            }

            handler?.Invoke(message);
        }

        public void LoggingMessage(CommunicationMessage message)
        {
            Logging?.Invoke(message);
        }

        internal void NotifyOnResponse(int key, DataChangedHandler handler)
        {
            lock (_handlers)
            {
                // If the key is already registered, the new handler is dropped and the earlier one
                // stays.
                if (!_handlers.Keys.Contains(key))
                {
                    _handlers.Add(key, handler);
                }
            }
        }
    }
}
