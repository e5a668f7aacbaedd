using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of an initialisation or finalisation of the communication
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public StatusEventArgs(bool success)
        {
            Success = success;
        }

        /// <summary>
        /// Gets whether it succeeded
        /// </summary>
        public bool Success { get; }
    }
}
