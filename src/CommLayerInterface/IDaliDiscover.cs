/*
 * Contract for scanning a DALI bus and commissioning its devices, either by random address or one
 * device at a time. Each scan ends in its own event, while status messages arrive through
 * DiscoverStatusEvent.
 */
using System;
using System.Collections.Generic;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that can scan a DALI bus and commission its devices
    /// </summary>
    public interface IDaliDiscover
    {
        event EventHandler<DiscoverStatusEventArgs> DiscoverStatusEvent;
        /// <summary>
        /// The result maps each short address to true where the scan gave that address.
        /// </summary>
        event EventHandler<ScanByRandomAddressAndCommissionEventArgs> ScanByRandomAddressAndCommissionDone;
        /// <summary>
        /// Each short address is reported with whether none, one or several devices answered,
        /// together with the count of devices that have no short address.
        /// </summary>
        event EventHandler<ScanByShortAddressEventArgs> ScanByShortAddressDone;
        event EventHandler<ScanSingleDeviceAndCommissionEventArgs> ScanSingleDeviceAndCommissionDone;
        event EventHandler<BooleanResultEventArgs> CompleteResetDone;
        event EventHandler DeviceInitDone;

        void ScanByRandomAddressAndCommission(byte customAddress);
        void ScanByShortAddress();
        void ScanSingleDeviceAndCommission();
        void InitAndIdentifyDevices(Dictionary<byte, bool> devices, NetworkNode node);
        void AbortScan();
        bool AbortScanSupported();
    }
}
