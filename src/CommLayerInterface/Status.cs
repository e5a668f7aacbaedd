namespace CommLayerInterface
{
    /// <summary>
    /// Outcome of a discovery or an identification
    /// </summary>
    public enum Status
    {
        Success,
        Error
    }
}
