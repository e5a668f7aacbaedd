namespace CommLayerInterface
{
    /// <summary>
    /// Access a communication is initialised for
    /// </summary>
    public enum ReadWriteStatus
    {
        Read,
        Write
    }
}
