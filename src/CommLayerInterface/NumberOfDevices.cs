namespace CommLayerInterface
{
    /// <summary>
    /// How many devices answered
    /// </summary>
    public enum NumberOfDevices
    {
        None,
        One,
        Multiple
    }
}
