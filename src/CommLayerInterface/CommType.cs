namespace CommLayerInterface
{
    /// <summary>
    /// Kind of communication a layer is initialised for
    /// </summary>
    public enum CommType
    {
        NotDefined,
        CommTypeLan,
        CommTypeDali,
        CommTypeMock,
        CommTypeDmx,
        CommTypeFtdi,
        File,
        Streaming,
        General,
        IDVR,
        Suprema,
        TUISCD,
        VSCProbe
    }
}
