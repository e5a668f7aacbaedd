/*
 * Contract for building networks: scanning an area, opening a network, and adding devices to a
 * new, open or given network or removing them. Each outcome arrives through its own event.
 */
using System;
using NetworkLayout;
using Utility.EventArgs;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that can build networks of devices
    /// </summary>
    public interface INetworkBuilder
    {
        event EventHandler<ResultEventArgs> AreaScanned;
        event EventHandler<ResultEventArgs> DeviceJoined;
        event EventHandler<ResultEventArgs> NetworkClosed;
        event EventHandler<ResultEventArgs> DeviceAdded;
        event EventHandler<ResultEventArgs> DeviceRemoved;
        /// <summary>
        /// Unlike the other events, this one carries a success flag and the step reached, Failure
        /// or Joined.
        /// </summary>
        event EventHandler<AddedToNetworkEventArgs> AddedToOpenNetwork;

        void ScanArea(NetworkNode node);
        bool AbortScanAreaSupported();
        void OpenNetwork(NetworkNode node);
        void AddToNewNetwork(NetworkNode node);
        void AddToOpenNetwork(NetworkNode node);
        void AddToNetwork(NetworkNode node, NetworkNode destinationNetwork);
        void RemoveFromNetwork(NetworkNode device, NetworkNode networkToRemoveFrom);
    }
}
