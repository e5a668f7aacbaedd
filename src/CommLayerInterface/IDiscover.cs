/*
 * Contract for discovering and identifying devices from a node. Each of the two runs reports
 * status messages while it runs and an outcome of Success or Error when it finishes, and either
 * run can be aborted where AbortSupported allows.
 */
using System;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that can discover and identify devices
    /// </summary>
    public interface IDiscover
    {
        event EventHandler<DiscoverStatusEventArgs> DiscoverStatusEvent;
        event EventHandler<DiscoverResultEventArgs> DiscoveryDone;
        event EventHandler<IdentifyStatusEventArgs> IdentifyStatusEvent;
        event EventHandler<IdentifyResultEventArgs> IdentifyDone;

        void Discover(NetworkNode node);
        void Identify(NetworkNode node);
        bool AbortDiscover();
        bool AbortIdentify();
        bool AbortSupported();
    }
}
