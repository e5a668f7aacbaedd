/*
 * Gathers the layer's fixed message texts as constants in one static class, one of them a format
 * string that takes an argument.
 */
namespace CommLayer
{
    /// <summary>
    /// Texts of the communication layer
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Composite format string with a single {0} item, which is filled by a call such as
        /// string.Format; used without formatting, the braces stay in the text.
        /// </summary>
        public const string CommunicationLayersNotInitialized = "The communication layer of {0} is not initialised.";
        public const string UnknownProtocol = "The protocol of the node is not known to the communication manager.";
        public const string EmptyValue = "None";
        public const string CommunicationSetting = "No communication handler is set to hold the communication settings.";
        public const string ArgumentNode = "The network node must not be null.";
        public const string ArgumentRemoveFromNetwork = "The device and the network to remove it from must not be null.";
        public const string GroupingProxyPluginDoesNotSupportQuery_msg = "The communication handler does not support querying the groups of this node.";
        public const string GroupingProxyNetworkNodeNullArgumentException_msg = "The network node must not be null.";
        public const string GroupingProxyGroupNodeNullArgumentException_msg = "The group node must not be null.";
    }
}
