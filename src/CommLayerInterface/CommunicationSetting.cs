namespace CommLayerInterface
{
    /// <summary>
    /// Settings a communication handler is set up with
    /// </summary>
    public class CommunicationSetting
    {
        /// <summary>
        /// Gets or sets the port to communicate through
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// Gets or sets the baud rate of the port
        /// </summary>
        public int BaudRate { get; set; }
    }
}
