using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Connection state an interface device changed to
    /// </summary>
    public class ConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public ConnectionEventArgs(InterfaceConnectionStatus status)
        {
            Status = status;
        }

        /// <summary>
        /// Gets the connection state
        /// </summary>
        public InterfaceConnectionStatus Status { get; }
    }
}
