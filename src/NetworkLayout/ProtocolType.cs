namespace NetworkLayout
{
    /// <summary>
    /// Protocol a network node is reached by
    /// </summary>
    public enum ProtocolType
    {
        Unknown,
        TCP,
        Dali,
        Mock,
        DMX,
        Ftdi,
        Control,
        Streaming,
        Bu,
        IDVR,
        Suprema,
        TUISCD,
        VSCPROBE
    }
}
