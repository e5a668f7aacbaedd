namespace CommLayerInterface
{
    /// <summary>
    /// Port or interface a communication handler reports
    /// </summary>
    public class ItemValue
    {
        /// <summary>
        /// Gets or sets the name of the port or interface
        /// </summary>
        public string Name { get; set; }
    }
}
