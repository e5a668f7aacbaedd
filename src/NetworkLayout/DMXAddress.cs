namespace NetworkLayout
{
    /// <summary>
    /// Address of a node on a DMX line
    /// </summary>
    public class DMXAddress : NetworkAddress
    {
        /// <summary>
        /// Address that reaches every node of a DMX line
        /// </summary>
        public static readonly DMXAddress BroadCastAddress = new DMXAddress(0);

        /// <summary>
        /// Creates a DMX address
        /// </summary>
        public DMXAddress(int value) : base(value)
        {
        }
    }
}
