using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Status of a running identification
    /// </summary>
    public class IdentifyStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public IdentifyStatusEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Gets the status message
        /// </summary>
        public string Message { get; }
    }
}
