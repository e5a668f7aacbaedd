using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Text value with the outcome of the operation that gave it
    /// </summary>
    public class StringEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public StringEventArgs(string value, bool result)
        {
            Value = value;
            Result = result;
        }

        /// <summary>
        /// Gets the text value
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Gets whether the operation succeeded
        /// </summary>
        public bool Result { get; }
    }
}
