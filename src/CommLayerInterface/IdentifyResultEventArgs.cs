using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of an identification
    /// </summary>
    public class IdentifyResultEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public IdentifyResultEventArgs(Status status)
        {
            Status = status;
        }

        /// <summary>
        /// Gets the outcome
        /// </summary>
        public Status Status { get; }
    }
}
