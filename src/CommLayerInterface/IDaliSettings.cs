using System;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that can check the status of a DALI network
    /// </summary>
    public interface IDaliSettings
    {
        event EventHandler<NetworkStatusEventArgs> NetworkStatusCheckDone;

        void CheckNetworkStatus(NetworkNode node);
    }
}
