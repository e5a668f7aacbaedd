namespace CommLayerInterface
{
    /// <summary>
    /// Connect status, port and device address of an interface device
    /// </summary>
    public class ConnectionStatus
    {
        /// <summary>
        /// Creates the value
        /// </summary>
        public ConnectionStatus(InterfaceConnectionStatus status, string port, string deviceAddress)
        {
            Status = status;
            Port = port;
            DeviceAddress = deviceAddress;
        }

        /// <summary>
        /// Gets the connection state
        /// </summary>
        public InterfaceConnectionStatus Status { get; }

        /// <summary>
        /// Gets the port
        /// </summary>
        public string Port { get; }

        /// <summary>
        /// Gets the device address
        /// </summary>
        public string DeviceAddress { get; }
    }
}
