using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Status of a network
    /// </summary>
    public class NetworkStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public NetworkStatusEventArgs(Result result)
        {
            Result = result;
        }

        /// <summary>
        /// Gets the status of the network
        /// </summary>
        public Result Result { get; }
    }
}
