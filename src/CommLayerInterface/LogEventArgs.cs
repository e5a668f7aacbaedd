using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Log message of a communication handler
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public LogEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Gets the log message
        /// </summary>
        public string Message { get; }
    }
}
