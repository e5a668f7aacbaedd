/*
 * Starts commissioning and device-initialization work on the ICommissioning capability of the
 * handler for the manager's current communication type, and relays that handler's events to its
 * own subscribers. Each request is handed to Threading.ThreadedExecution, so a start method's true
 * result only means the work was dispatched; the outcome arrives later through CommissioningDone.
 * A commissioning start subscribes to both the status and done events, and the done callback
 * removes both, so those subscriptions last for one run. When the handler lacks ICommissioning,
 * start methods return false and InitAndIdentifyDevices raises DeviceInitDone at once.
 */
using System;
using System.Collections.Generic;
using CommLayerInterface;
using NetworkLayout;
using Utility;

namespace CommLayer.InterfaceProxy
{
    public class CommissionProxy
    {
        readonly ICommissioning _commissioning;
        /// <summary>
        /// Private backing delegates let the proxy re-raise the handler's events with itself as
        /// sender instead of exposing the handler.
        /// </summary>
        private EventHandler<CommissioningResultEventArgs> _commissioningDone;
        private EventHandler<DiscoverStatusEventArgs> _commissioningStatusEvent;
        private EventHandler _deviceInitDone;

        public CommissionProxy(ICommunicationManager commManager)
        {
            ICommHandler commHandler = commManager.GetCommunicationHandler(commManager.CurrentCommType);

            // The as-cast yields null when the handler does not implement ICommissioning; every
            // public method checks for that null first.
            _commissioning = commHandler as ICommissioning;
        }



        public event EventHandler<CommissioningResultEventArgs> CommissioningDone
        {
            add { _commissioningDone += value; }
            remove { _commissioningDone -= value; }
        }

        public event EventHandler<DiscoverStatusEventArgs> CommissioningStatusEvent
        {
            add { _commissioningStatusEvent += value; }
            remove { _commissioningStatusEvent -= value; }
        }

        public event EventHandler DeviceInitDone
        {
            add { _deviceInitDone += value; }
            remove { _deviceInitDone -= value; }
        }

        public bool CommissionSingleDevice()
        {
            if (_commissioning == null)
                return false;

            // Both subscriptions are removed together by the CommissioningDone overload of
            // CommissionEvent, so they must be added before the work is dispatched.
            _commissioning.CommissioningStatusEvent += CommissionEvent;
            _commissioning.CommissioningDone += CommissionEvent;
            Threading.ThreadedExecution(() => _commissioning.CommissionSingleDevice());
            
            return true;
        }

        public bool CommissionAllDevices()
        {
            if (_commissioning == null)
                return false;

            _commissioning.CommissioningStatusEvent += CommissionEvent;
            _commissioning.CommissioningDone += CommissionEvent;
            Threading.ThreadedExecution(() => _commissioning.CommissionAllDevices());

            return true;
        }

        public bool CommissionUncommissionedDevices()
        {
            if (_commissioning == null)
                return false;

            _commissioning.CommissioningStatusEvent += CommissionEvent;
            _commissioning.CommissioningDone += CommissionEvent;
            Threading.ThreadedExecution(() => _commissioning.CommissionUncommissionedDevices());
            
            return true;
        }

        public bool CommissionUncommissionedDevicesAndDevicesOnShortAddress(List<byte> shortAddresses)
        {
            if(_commissioning == null)
                return false;

            _commissioning.CommissioningStatusEvent += CommissionEvent;
            _commissioning.CommissioningDone += CommissionEvent;
            Threading.ThreadedExecution(() => _commissioning.CommissionUncommissionedDevicesAndDevicesOnShortAddress(shortAddresses));
            
            return true;
        }

        /// <summary>
        /// With no commissioning capability, DeviceInitDone is still raised, synchronously, so
        /// callers waiting on it are not left hanging.
        /// </summary>
        public void InitAndIdentifyDevices(Dictionary<byte, bool> devices, NetworkNode node)
        {
            if (_commissioning == null)
            {
                OnDeviceInitDone();
                return;
            }

            // Removed again in the event-handler overload of OnDeviceInitDone, making this a
            // one-shot subscription per call.
            _commissioning.DeviceInitDone += OnDeviceInitDone;
            Threading.ThreadedExecution(() => _commissioning.InitAndIdentifyDevices(devices, node));
        }

        public bool AbortCommissioning()
        {
            if(_commissioning == null)
                return false;

            _commissioning.AbortCommissioning();

            return true;
        }

        public bool AbortCommissioningSupported()
        {
            if (_commissioning != null)
                return _commissioning.AbortCommissioningSupported();

            return false;
        }

        /// <summary>
        /// Returns true whatever handler is present.
        /// </summary>
        public bool AbortDeviceIdentificationSupported()
        {
            return true;
        }

        private void CommissionEvent(object sender, CommissioningResultEventArgs e)
        {
            // Unsubscribing both events here ends the run, so later events from the handler are no
            // longer forwarded.
            _commissioning.CommissioningDone -= CommissionEvent;
            _commissioning.CommissioningStatusEvent -= CommissionEvent;
            _commissioningDone?.Invoke(this, e);
        }

        /// <summary>
        /// Status updates only forward and keep the subscriptions in place; only the done event
        /// ends them.
        /// </summary>
        private void CommissionEvent(object sender, DiscoverStatusEventArgs e)
        {
            _commissioningStatusEvent?.Invoke(this, e);
        }

        private void OnDeviceInitDone(object sender, EventArgs e)
        {
            _commissioning.DeviceInitDone -= OnDeviceInitDone;
            OnDeviceInitDone();
        }

        private void OnDeviceInitDone()
        {
            _deviceInitDone?.Invoke(this, new EventArgs());
        }
    }
}
