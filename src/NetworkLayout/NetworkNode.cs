namespace NetworkLayout
{
    /// <summary>
    /// Node of a network: a device, a group or a network itself
    /// </summary>
    public class NetworkNode
    {
        /// <summary>
        /// Creates a node reached by the given protocol
        /// </summary>
        public NetworkNode(ProtocolType type)
        {
            Type = type;
            SupportsMemoryBanks = true;
        }

        /// <summary>
        /// Gets the protocol the node is reached by
        /// </summary>
        public ProtocolType Type { get; }

        /// <summary>
        /// Gets or sets the address of the node
        /// </summary>
        public NetworkAddress Address { get; set; }

        /// <summary>
        /// Gets or sets whether the node holds memory banks
        /// </summary>
        public bool SupportsMemoryBanks { get; set; }
    }
}
