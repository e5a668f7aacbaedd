using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Status of a running discovery or commissioning
    /// </summary>
    public class DiscoverStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public DiscoverStatusEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Gets the status message
        /// </summary>
        public string Message { get; }
    }
}
