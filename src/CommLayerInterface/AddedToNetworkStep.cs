namespace CommLayerInterface
{
    /// <summary>
    /// Steps of a device joining an open network
    /// </summary>
    public enum AddedToNetworkStep
    {
        Failure,
        Joined
    }
}
