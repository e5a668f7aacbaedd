using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of an operation
    /// </summary>
    public class BooleanResultEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public BooleanResultEventArgs(bool success)
        {
            Success = success;
        }

        /// <summary>
        /// Gets whether the operation succeeded
        /// </summary>
        public bool Success { get; }
    }
}
