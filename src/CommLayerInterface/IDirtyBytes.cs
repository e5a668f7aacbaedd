using System.Collections.Generic;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that writes only the memory banks it is told to
    /// </summary>
    public interface IDirtyBytes
    {
        bool DirtyBytesSupported();
        Result SetMemorybanksToWrite(NetworkNode node, List<ushort> memorybankIds, List<ushort> writableMemoryBanks);
    }
}
