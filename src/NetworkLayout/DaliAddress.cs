namespace NetworkLayout
{
    /// <summary>
    /// Address of a node on a DALI bus
    /// </summary>
    public class DaliAddress : NetworkAddress
    {
        /// <summary>
        /// Creates a DALI address
        /// </summary>
        public DaliAddress(byte value) : base(value)
        {
        }
    }
}
