namespace CommLayerInterface
{
    /// <summary>
    /// Outcome a device answers to a message
    /// </summary>
    public enum Result
    {
        Ok,
        InvalidState,
        NotConnectedError
    }
}
