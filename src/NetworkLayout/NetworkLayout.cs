namespace NetworkLayout
{
    /// <summary>
    /// Layout of the network of one protocol
    /// </summary>
    public class NetworkLayout
    {
        /// <summary>
        /// Creates a layout whose root is a node of the given protocol
        /// </summary>
        public NetworkLayout(ProtocolType type)
        {
            Root = new NetworkNode(type);
        }

        /// <summary>
        /// Gets the root node of the network
        /// </summary>
        public NetworkNode Root { get; }
    }
}
