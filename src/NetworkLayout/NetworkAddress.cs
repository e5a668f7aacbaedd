namespace NetworkLayout
{
    /// <summary>
    /// Address of a network node
    /// </summary>
    public abstract class NetworkAddress
    {
        /// <summary>
        /// Creates an address of the given value
        /// </summary>
        protected NetworkAddress(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the value of the address
        /// </summary>
        public int Value { get; }
    }
}
