namespace Utility.EventArgs
{
    /// <summary>
    /// Outcome of an operation, with an optional message and data
    /// </summary>
    public class ResultEventArgs : System.EventArgs
    {
        /// <summary>
        /// Creates the outcome of an operation
        /// </summary>
        public ResultEventArgs(bool result) : this(result, null, null)
        {
        }

        /// <summary>
        /// Creates the outcome of an operation with a message and data
        /// </summary>
        public ResultEventArgs(bool result, string message, object data)
        {
            Result = result;
            Message = message;
            Data = data;
        }

        /// <summary>
        /// Gets whether the operation succeeded
        /// </summary>
        public bool Result { get; }

        /// <summary>
        /// Gets the message of the operation
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets the data the operation gave back
        /// </summary>
        public object Data { get; }
    }
}
