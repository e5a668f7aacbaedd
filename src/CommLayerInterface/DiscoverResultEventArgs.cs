using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of a discovery
    /// </summary>
    public class DiscoverResultEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public DiscoverResultEventArgs(Status status)
        {
            Status = status;
        }

        /// <summary>
        /// Gets the outcome
        /// </summary>
        public Status Status { get; }
    }
}
