/*
 * Converts between the network layout's ProtocolType and the comm layer's CommType in both
 * directions using two switch statements that list the same eleven pairs. Any value not listed in
 * a switch falls to that switch's default, NotDefined or Unknown.
 */
namespace CommLayer
{
    using CommLayerInterface;
    using NetworkLayout;

    static class Common
    {
        /// <summary>
        /// Extension method, so it is called as protocol.ToCommType(). ProtocolType.Unknown has no
        /// case here and yields NotDefined.
        /// </summary>
        internal static CommType ToCommType(this ProtocolType type)
        {
            switch (type)
            {
                case ProtocolType.TCP: return CommType.CommTypeLan;
                case ProtocolType.Dali: return CommType.CommTypeDali;
                case ProtocolType.Mock: return CommType.CommTypeMock;
                case ProtocolType.DMX: return CommType.CommTypeDmx;
                case ProtocolType.Ftdi: return CommType.CommTypeFtdi;
                case ProtocolType.Streaming: return CommType.Streaming;
                // This is the one pair whose names differ, so it must be kept matched by hand with
                // the General case below.
                case ProtocolType.Bu: return CommType.General;
                case ProtocolType.IDVR: return CommType.IDVR;
                case ProtocolType.Suprema: return CommType.Suprema;
                case ProtocolType.TUISCD: return CommType.TUISCD;
                case ProtocolType.VSCPROBE: return CommType.VSCProbe;
                default: return CommType.NotDefined;
            }
        }

        /// <summary>
        /// Not an extension method. Its cases mirror ToCommType exactly, so any listed value
        /// converted one way and back comes out unchanged. A new member needs a case in both
        /// switches, or the round trip ends at a default.
        /// </summary>
        internal static ProtocolType GetProtocolType(CommType type)
        {
            switch (type)
            {
                case CommType.CommTypeLan: return ProtocolType.TCP;
                case CommType.CommTypeDali: return ProtocolType.Dali;
                case CommType.CommTypeMock: return ProtocolType.Mock;
                case CommType.CommTypeDmx: return ProtocolType.DMX;
                case CommType.CommTypeFtdi: return ProtocolType.Ftdi;
                case CommType.Streaming: return ProtocolType.Streaming;
                case CommType.Suprema: return ProtocolType.Suprema;
                case CommType.IDVR: return ProtocolType.IDVR;
                case CommType.General: return ProtocolType.Bu;
                case CommType.TUISCD: return ProtocolType.TUISCD;
                case CommType.VSCProbe: return ProtocolType.VSCPROBE;
                // Also reached for CommType.NotDefined.
                default: return ProtocolType.Unknown;
            }
        }
    }
}
