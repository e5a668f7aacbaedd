using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of adding a device to an open network
    /// </summary>
    public class AddedToNetworkEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public AddedToNetworkEventArgs(bool result, AddedToNetworkStep step)
        {
            Result = result;
            CurrentStep = step;
        }

        /// <summary>
        /// Gets whether the device was added
        /// </summary>
        public bool Result { get; }

        /// <summary>
        /// Gets the step reached
        /// </summary>
        public AddedToNetworkStep CurrentStep { get; }
    }
}
