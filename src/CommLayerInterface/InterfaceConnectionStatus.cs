namespace CommLayerInterface
{
    /// <summary>
    /// Connection state of an interface device
    /// </summary>
    public enum InterfaceConnectionStatus
    {
        Unexpected,
        Connected,
        Disconnected,
        NoInterfaceFound
    }
}
