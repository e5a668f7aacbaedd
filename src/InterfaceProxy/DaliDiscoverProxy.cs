using System;
using System.Collections.Generic;
using CommLayerInterface;
using NetworkLayout;
using Utility;

namespace CommLayer.InterfaceProxy
{
    /// <summary>
    /// Wraps the IDaliDiscover side of the current communication handler. Each operation subscribes
    /// to the handler's events, starts the work through Utility.Threading.ThreadedExecution, and
    /// re-raises the handler's results with this proxy as sender. When the handler lacks
    /// IDaliDiscover, each operation reports failure at once on the caller's thread instead.
    /// </summary>
    public class DaliDiscoverProxy
    {
        /// <summary>
        /// Default for customAddress in ScanByRandomAddressAndCommission when the caller passes
        /// none.
        /// </summary>
        private const byte BROADCAST_ADDRESS = 255;

        /// <summary>
        /// Null when the handler does not implement IDaliDiscover; every public method tests this
        /// before touching it.
        /// </summary>
        private readonly IDaliDiscover _daliDiscover;

        /// <summary>
        /// The handler is looked up once, for the comm type current at construction, so a later
        /// change of CurrentCommType is not seen by this instance.
        /// </summary>
        public DaliDiscoverProxy(ICommunicationManager commManager)
        {
            var commHandler = commManager.GetCommunicationHandler(commManager.CurrentCommType);
            _daliDiscover = commHandler as IDaliDiscover;
        }

        public event EventHandler<DiscoverStatusEventArgs> DiscoverStatusEvent;

        public event EventHandler<ScanByShortAddressEventArgs> ScanByShortAddressDone;

        public event EventHandler<ScanByRandomAddressAndCommissionEventArgs> ScanByRandomAddressAndCommissionDone;

        public event EventHandler<ScanSingleDeviceAndCommissionEventArgs> ScanSingleDeviceAndCommissionDone;

        public event EventHandler<BooleanResultEventArgs> CompleteResetDone;

        public event EventHandler DeviceInitDone;

        /// <summary>
        /// With no handler, subscribers receive an empty dictionary and false before this returns.
        /// </summary>
        public void ScanByRandomAddressAndCommission(byte customAddress = BROADCAST_ADDRESS)
        {
            if (_daliDiscover == null)
            {
                ScanByRandomAddressAndCommissionDone_Proxy(new Dictionary<byte, bool>(), false);
                return;
            }

            // Subscriptions are added before the scan is started, so a completion raised quickly
            // by the handler still reaches the proxy.
            _daliDiscover.DiscoverStatusEvent += DaliDiscover_DiscoverStatusEvent;
            _daliDiscover.ScanByRandomAddressAndCommissionDone += ScanByRandomAddressAndCommissionDone_Proxy;

            Utility.Threading.ThreadedExecution(() =>
            {
                _daliDiscover.ScanByRandomAddressAndCommission(customAddress);
            }, "ScanByRandomAddressAndCommission");
        }

        public void ScanByShortAddress()
        {
            if (_daliDiscover == null)
            {
                // The failure result is an empty per-address dictionary with
                // default(NumberOfDevices) as the second value.
                ScanByShortAddressDone_Proxy(new DiscoveredDevices(new Dictionary<byte, NumberOfDevices>(), default(NumberOfDevices)), false);
                return;
            }

            _daliDiscover.DiscoverStatusEvent += DaliDiscover_DiscoverStatusEvent;
            _daliDiscover.ScanByShortAddressDone += ScanByShortAddressDone_Proxy;

            Utility.Threading.ThreadedExecution(() => _daliDiscover.ScanByShortAddress(), "ScanByShortAddress");
        }

        public void ScanSingleDeviceAndCommission()
        {
            if (_daliDiscover == null)
            {
                // A null short address together with false marks that no device was commissioned.
                ScanSingleDeviceAndCommissionDone_Proxy(null, false);
                return;
            }

            _daliDiscover.DiscoverStatusEvent += DaliDiscover_DiscoverStatusEvent;
            _daliDiscover.ScanSingleDeviceAndCommissionDone += ScanSingleDeviceAndCommissionDone_Proxy;

            Utility.Threading.ThreadedExecution(() => _daliDiscover.ScanSingleDeviceAndCommission(), "ScanSingleDeviceAndCommission");
        }

        /// <summary>
        /// Only DeviceInitDone is watched here, so no DiscoverStatusEvent progress is forwarded
        /// during initialisation.
        /// </summary>
        public void InitAndIdentifyDevices(Dictionary<byte, bool> devices, NetworkNode node)
        {
            if (_daliDiscover == null)
            {
                InitAndIdentifyDevicesDone_Proxy();
                return;
            }

            _daliDiscover.DeviceInitDone += InitAndIdentifyDevicesDone_Proxy;

            // The devices dictionary and node are captured by the lambda and handed to the handler
            // as passed, with no copy.
            Utility.Threading.ThreadedExecution(() => _daliDiscover.InitAndIdentifyDevices(devices, node), "InitAndIdentifyDevices");
        }

        /// <summary>
        /// Returns false only when there is no handler. Status forwarding stops at once, but the
        /// scan's done handler stays subscribed until the handler raises its completion event.
        /// </summary>
        public bool AbortScan()
        {
            if (_daliDiscover == null)
            {
                return false;
            }

            _daliDiscover.DiscoverStatusEvent -= DaliDiscover_DiscoverStatusEvent;

            _daliDiscover.AbortScan();

            return true;
        }

        /// <summary>
        /// Short-circuits, so AbortScanSupported is never called on a missing handler.
        /// </summary>
        public bool AbortScanSupported()
        {
            return _daliDiscover != null && _daliDiscover.AbortScanSupported();
        }

        /// <summary>
        /// Always false in this class.
        /// </summary>
        public bool AbortDeviceIdentificationSupported()
        {
            return false;
        }

        /// <summary>
        /// Forwards handler progress unchanged, only replacing the sender with this proxy; with no
        /// subscriber it does nothing.
        /// </summary>
        private void DaliDiscover_DiscoverStatusEvent(object sender, DiscoverStatusEventArgs e)
        {
            if (DiscoverStatusEvent == null)
            {
                return;
            }

            DiscoverStatusEvent(this, e);
        }

        /// <summary>
        /// Unsubscribing both handlers on completion keeps each scan's subscriptions to one;
        /// without it, a second scan would deliver every status and completion event twice.
        /// </summary>
        private void ScanByRandomAddressAndCommissionDone_Proxy(object sender, ScanByRandomAddressAndCommissionEventArgs e)
        {
            _daliDiscover.DiscoverStatusEvent -= DaliDiscover_DiscoverStatusEvent;
            _daliDiscover.ScanByRandomAddressAndCommissionDone -= ScanByRandomAddressAndCommissionDone_Proxy;

            // Passes the data to the overload that builds fresh event args, the same path the
            // no-handler case uses.
            ScanByRandomAddressAndCommissionDone_Proxy(e.ShortAddresses, e.Success);
        }

        private void ScanByShortAddressDone_Proxy(object sender, ScanByShortAddressEventArgs e)
        {
            _daliDiscover.DiscoverStatusEvent -= DaliDiscover_DiscoverStatusEvent;
            _daliDiscover.ScanByShortAddressDone -= ScanByShortAddressDone_Proxy;

            ScanByShortAddressDone_Proxy(e.DiscoveredDevices, e.Success);
        }

        private void ScanSingleDeviceAndCommissionDone_Proxy(object sender, ScanSingleDeviceAndCommissionEventArgs e)
        {
            _daliDiscover.DiscoverStatusEvent -= DaliDiscover_DiscoverStatusEvent;
            _daliDiscover.ScanSingleDeviceAndCommissionDone -= ScanSingleDeviceAndCommissionDone_Proxy;

            ScanSingleDeviceAndCommissionDone_Proxy(e.ShortAddress, e.Success);
        }

        /// <summary>
        /// Detaches itself from CompleteResetDone, then raises the proxy's CompleteResetDone with
        /// the same success flag.
        /// </summary>
        private void AbortIdentifyDevicesDone_Proxy(object sender, BooleanResultEventArgs e)
        {
            _daliDiscover.CompleteResetDone -= AbortIdentifyDevicesDone_Proxy;

            AbortIdentifyDevicesDone_Proxy(e.Success);
        }

        /// <summary>
        /// Detaches from DeviceInitDone so repeated InitAndIdentifyDevices calls do not stack
        /// handlers.
        /// </summary>
        private void InitAndIdentifyDevicesDone_Proxy(object sender, EventArgs eventArgs)
        {
            _daliDiscover.DeviceInitDone -= InitAndIdentifyDevicesDone_Proxy;
            InitAndIdentifyDevicesDone_Proxy();
        }

        /// <summary>
        /// These sender-less overloads raise the public events. The sender-based handlers and the
        /// no-handler fallbacks both call them.
        /// </summary>
        private void ScanByShortAddressDone_Proxy(DiscoveredDevices discoveredDevices, bool success)
        {
            if (ScanByShortAddressDone == null)
            {
                return;
            }

            // Builds new args rather than reusing the handler's, so subscribers always see this
            // proxy as sender.
            ScanByShortAddressDone(this, new ScanByShortAddressEventArgs(discoveredDevices, success));
        }

        private void ScanByRandomAddressAndCommissionDone_Proxy(Dictionary<byte, bool> shortAddresses, bool success)
        {
            if (ScanByRandomAddressAndCommissionDone == null)
            {
                return;
            }

            ScanByRandomAddressAndCommissionDone(this, new ScanByRandomAddressAndCommissionEventArgs(shortAddresses, success));
        }

        private void ScanSingleDeviceAndCommissionDone_Proxy(byte? shortAddress, bool success)
        {
            if (ScanSingleDeviceAndCommissionDone == null)
            {
                return;
            }

            ScanSingleDeviceAndCommissionDone(this, new ScanSingleDeviceAndCommissionEventArgs(shortAddress, success));
        }

        /// <summary>
        /// Raises CompleteResetDone. No public method here starts a complete reset; this is reached
        /// only through the handler above.
        /// </summary>
        private void AbortIdentifyDevicesDone_Proxy(bool success)
        {
            if (CompleteResetDone == null)
            {
                return;
            }

            CompleteResetDone(this, new BooleanResultEventArgs(success));
        }

        /// <summary>
        /// Takes no data, so a missing handler and a real completion look identical to subscribers.
        /// </summary>
        private void InitAndIdentifyDevicesDone_Proxy()
        {
            if (DeviceInitDone == null)
            {
                return;
            }

            DeviceInitDone(this, new EventArgs());
        }
    }
}
