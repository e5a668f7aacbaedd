namespace CommLayerInterface
{
    /// <summary>
    /// Kind of a message sent to a device
    /// </summary>
    public enum MessageType
    {
        Read,
        Write,
        Command,
        Set,
        Control
    }
}
