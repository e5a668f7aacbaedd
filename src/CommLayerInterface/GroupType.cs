namespace CommLayerInterface
{
    /// <summary>
    /// Kind of a group of devices
    /// </summary>
    public enum GroupType
    {
        Standard
    }
}
