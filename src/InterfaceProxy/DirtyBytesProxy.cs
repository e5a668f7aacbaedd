/*
 * Asks the communication handler chosen by a node's type whether it supports dirty bytes, and
 * passes memory bank write selections to it. Both calls fall back to a default when the manager is
 * null or the handler lacks IDirtyBytes.
 */
using System.Collections.Generic;
using CommLayerInterface;
using NetworkLayout;
using Utility;

namespace CommLayer.InterfaceProxy
{
    public class DirtyBytesProxy
    {
        private readonly ICommunicationManager _commManager;

        public DirtyBytesProxy(ICommunicationManager commManager)
        {
            _commManager = commManager;
        }

        public bool DirtyBytesSupported(NetworkNode node)
        {
            var commHandler = _commManager?.GetCommunicationHandler(node.Type.ToCommType());
            var dirtyBytes = commHandler as IDirtyBytes;
            // A null manager or a handler without IDirtyBytes gives Constants.Booleans.False.
            return dirtyBytes?.DirtyBytesSupported() ?? Constants.Booleans.False;
        }

        public Result SetMemorybanksToWrite(NetworkNode node, List<ushort> memorybankIds, List<ushort> writableMemoryBanks)
        {
            var commHandler = _commManager?.GetCommunicationHandler(node.Type.ToCommType());
            var dirtyBytes = commHandler as IDirtyBytes;
            // In the same fallback cases the caller gets default(Result), and nothing is sent to
            // any handler.
            return dirtyBytes?.SetMemorybanksToWrite(node, memorybankIds, writableMemoryBanks) ?? default(Result);
        }
    }
}
