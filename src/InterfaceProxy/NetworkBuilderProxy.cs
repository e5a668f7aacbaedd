/*
 * Forwards network-building operations (scan, open, add, remove) to the communication handler
 * chosen for the manager's current comm type, provided that handler also implements
 * INetworkBuilder. Each operation first subscribes a private handler to the builder's matching
 * event and then starts the call; when the builder raises the event, the handler detaches itself
 * and re-raises the result from this proxy's own event with the proxy as sender. When there is no
 * builder, the operation methods raise a failed result at once instead, so subscribers still get a
 * completion event. The public events use lock-free add and remove accessors built on
 * Interlocked.CompareExchange.
 */
using CommLayerInterface;
using NetworkLayout;
using System;
using Utility.EventArgs;

namespace CommLayer.InterfaceProxy
{
    public class NetworkBuilderProxy   
    {
       /// <summary>
       /// Resolved once in the constructor for the comm type current at that moment; later changes
       /// of CurrentCommType do not affect this proxy.
       /// </summary>
       private  readonly ICommHandler _commHandler;
       private  readonly INetworkBuilder _builder;

        public NetworkBuilderProxy(ICommunicationManager commManager)
        {
            _commHandler = commManager.GetCommunicationHandler(commManager.CurrentCommType);
            // The `as` cast yields null when the handler does not implement INetworkBuilder; every
            // operation below checks for that null and reports failure instead of calling it.
            _builder =_commHandler as INetworkBuilder;
        }

        /// <summary>
        /// Backing delegate for AreaScanned; the accessors below replace it atomically rather than
        /// taking a lock.
        /// </summary>
        private EventHandler<ResultEventArgs> _areaScanned;
        public event EventHandler<ResultEventArgs> AreaScanned
        {
            // Compare-and-swap loop: snapshot the field, build the combined delegate, and install
            // it only if the field still equals the snapshot. If another thread changed the field
            // in between, CompareExchange returns that newer value, which differs from the
            // snapshot, so the loop retries with it. Delegates are immutable, so combining always
            // produces a new instance and the snapshot is never mutated.
            add
            {
                EventHandler<ResultEventArgs> currentHandler = _areaScanned;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _areaScanned, initialHandler + value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
            // Same retry loop as add, but subtracts the handler; removing a handler that is not
            // present yields the same delegate, which is written back unchanged and ends the loop.
            remove
            {

                EventHandler<ResultEventArgs> currentHandler = _areaScanned;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _areaScanned, initialHandler - value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
        }

        /// <summary>
        /// Raised when AddToNewNetwork or AddToNetwork completes, carrying either the builder's
        /// result or a failure when no builder exists.
        /// </summary>
        private EventHandler<ResultEventArgs> _deviceAdded;
        public event EventHandler<ResultEventArgs> DeviceAdded
        {
            add
            {
                EventHandler<ResultEventArgs> currentHandler = _deviceAdded;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _deviceAdded, initialHandler + value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
            remove
            {

                EventHandler<ResultEventArgs> currentHandler = _deviceAdded;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _deviceAdded, initialHandler - value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
        }

        /// <summary>
        /// Can fire repeatedly while a network opened by OpenNetwork stays open, once per relayed
        /// join notification.
        /// </summary>
        private EventHandler<ResultEventArgs> _deviceJoined;
        public event EventHandler<ResultEventArgs> DeviceJoined
        {
            add
            {
                EventHandler<ResultEventArgs> currentHandler = _deviceJoined;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _deviceJoined, initialHandler + value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
            remove
            {

                EventHandler<ResultEventArgs> currentHandler = _deviceJoined;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _deviceJoined, initialHandler - value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
        }

        /// <summary>
        /// Marks the end of an OpenNetwork session; a failed result is raised directly when no
        /// builder exists.
        /// </summary>
        private EventHandler<ResultEventArgs> _networkClosed;
        public event EventHandler<ResultEventArgs> NetworkClosed
        {
            add
            {
                EventHandler<ResultEventArgs> currentHandler = _networkClosed;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _networkClosed, initialHandler + value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
            remove
            {

                EventHandler<ResultEventArgs> currentHandler = _networkClosed;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _networkClosed, initialHandler - value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
        }
        private EventHandler<ResultEventArgs> _deviceRemoved;
        public event EventHandler<ResultEventArgs> DeviceRemoved
        {
            add
            {
                EventHandler<ResultEventArgs> currentHandler = _deviceRemoved;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _deviceRemoved, initialHandler + value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
            remove
            {

                EventHandler<ResultEventArgs> currentHandler = _deviceRemoved;
                EventHandler<ResultEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _deviceRemoved, initialHandler - value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
        }
        /// <summary>
        /// Carries a success flag and the AddedToNetworkStep reported by the builder, or Failure
        /// when no builder exists.
        /// </summary>
        private EventHandler<AddedToNetworkEventArgs> _addedToOpenNetwork;
        public event EventHandler<AddedToNetworkEventArgs> AddedToOpenNetwork
        {
            add
            {
                EventHandler<AddedToNetworkEventArgs> currentHandler = _addedToOpenNetwork;
                EventHandler<AddedToNetworkEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _addedToOpenNetwork, initialHandler + value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
            remove
            {
                EventHandler<AddedToNetworkEventArgs> currentHandler = _addedToOpenNetwork;
                EventHandler<AddedToNetworkEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _addedToOpenNetwork, initialHandler - value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
        }
        /// <summary>
        /// Relays progress text from the communication handler's UpdateProgress event while
        /// AddToOpenNetwork runs.
        /// </summary>
        private EventHandler<StringEventArgs> _updateWaitForm;
        public event EventHandler<StringEventArgs> UpdateWaitForm
        {
            add
            {
                EventHandler<StringEventArgs> currentHandler = _updateWaitForm;
                EventHandler<StringEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _updateWaitForm, initialHandler + value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
            remove
            {
                EventHandler<StringEventArgs> currentHandler = _updateWaitForm;
                EventHandler<StringEventArgs> initialHandler;
                do
                {
                    initialHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _updateWaitForm, initialHandler - value, initialHandler);
                }
                while (initialHandler != currentHandler);
            }
        }

        /// <summary>
        /// Subscribes before calling ScanArea so that a result raised synchronously inside the
        /// builder's call is still caught.
        /// </summary>
        public void ScanArea(NetworkNode node)
        {
            if (_builder != null)
            {
                _builder.AreaScanned += OnAreaScanned;
                _builder.ScanArea(node);
                return;
            }

            // No builder: report a failed scan with null payloads so callers waiting on
            // AreaScanned are released.
            RaiseAreaScannedEvent(new ResultEventArgs(false, null, null));
        }

        /// <summary>
        /// Returns false when there is no builder; otherwise defers to the builder's own answer.
        /// </summary>
        public bool AbortScanAreaSupported()
        {
            if (_builder== null)
                return false;

            return _builder.AbortScanAreaSupported();
        }

        /// <summary>
        /// Unlike the add methods, a null node throws here before the builder is even checked.
        /// </summary>
        public void OpenNetwork(NetworkNode node)
        {
            if (node == null)
                throw new ArgumentNullException(Strings.ArgumentNode);
           

            
            if (_builder != null)
            {
                // DeviceJoined stays subscribed for the whole open session; both subscriptions are
                // removed together only when NetworkClosed arrives.
                _builder.DeviceJoined += OnDeviceJoined;
                _builder.NetworkClosed += OnNetworkClosed;

                _builder.OpenNetwork(node);
                return;
            }

            //if builder is null return a failed status
            OnNetworkClosed(new ResultEventArgs(false, null, null));
        }

        /// <summary>
        /// No builder: raises DeviceAdded with a failed result and returns without touching any
        /// builder.
        /// </summary>
        public void AddToNewNetwork(NetworkNode node)
        {
            if (_builder == null)
            {
                OnDeviceAdded(new ResultEventArgs(false, null, null));
                return;
            }
            
           _builder.DeviceAdded += OnDeviceAdded;
           _builder.AddToNewNetwork(node);
        }

        public void AddToOpenNetwork(NetworkNode node)
        {
            if (_builder == null)
            {
                // The open-network flow reports failure as a step value rather than a
                // ResultEventArgs.
                OnAddedToOpenNetwork(false, AddedToNetworkStep.Failure);
                return;
            }

            _builder.AddedToOpenNetwork += OnAddedToOpenNetwork;
            // Progress comes from the communication handler itself, not the builder interface, so
            // it is subscribed on _commHandler.
            _commHandler.UpdateProgress += OnUpdateProgress;
            _builder.AddToOpenNetwork(node);
        }

        /// <summary>
        /// Shares the DeviceAdded event and handler with AddToNewNetwork, so subscribers cannot
        /// tell the two operations apart from the event alone.
        /// </summary>
        public void AddToNetwork(NetworkNode node, NetworkNode destinationNetwork)
        {
            if (_builder == null)
            {
                OnDeviceAdded(new ResultEventArgs(false,null,null));
                return;
            }
            _builder.DeviceAdded += OnDeviceAdded;
            _builder.AddToNetwork(node,destinationNetwork);

        }

        /// <summary>
        /// Throws when either node is null, using the parameter name device in both cases.
        /// </summary>
        public void RemoveFromNetwork( NetworkNode device, NetworkNode networkToRemoveFrom)
        {
            if(device==null || networkToRemoveFrom==null)
                throw new ArgumentNullException(nameof(device),Strings.ArgumentRemoveFromNetwork);

            // Nodes of different Type are rejected with a failed DeviceRemoved before the builder
            // is consulted, e.g. a device whose Type differs from the network's never reaches
            // RemoveFromNetwork.
            if (device.Type != networkToRemoveFrom.Type )
            {
                RaiseDeviceRemovedEvent(new ResultEventArgs(false, null, null));
                return;
            }

            if (_builder == null)
            {
                RaiseDeviceRemovedEvent(new ResultEventArgs(false, null, null));
                return;
            }
            _builder.DeviceRemoved += OnDeviceRemoved;

            _builder.RemoveFromNetwork(device,networkToRemoveFrom);
        }

        #region "EventHandlers"

        /// <summary>
        /// A notification whose sender is not an INetworkBuilder is not relayed and leaves the
        /// subscription in place; otherwise the handler detaches itself on the first notification
        /// it receives.
        /// </summary>
        private void OnAddedToOpenNetwork(object sender, AddedToNetworkEventArgs args)
        {
            INetworkBuilder builder = sender as INetworkBuilder;

            if (builder != null)
            {
                builder.AddedToOpenNetwork -= OnAddedToOpenNetwork;
                // Passes the step and result on to the dispatcher, which wraps them in a new
                // AddedToNetworkEventArgs with the proxy as sender.
                OnAddedToOpenNetwork(args.Result,args.CurrentStep);
            }


        }
        private void OnUpdateProgress(object sender, StringEventArgs eventArgs)
        {
            // Re-raises the same StringEventArgs instance, changing only the sender to this proxy.
            _updateWaitForm?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Detaches itself from the builder that raised the event before re-raising, so each
        /// ScanArea call is paired with one subscription.
        /// </summary>
        private void OnAreaScanned(object sender, ResultEventArgs args)
        {
            INetworkBuilder builder = sender as INetworkBuilder;

            if (builder != null)
            {
                builder.AreaScanned -= OnAreaScanned;
                RaiseAreaScannedEvent(args);
            }
        }
            private void OnDeviceRemoved(object sender, ResultEventArgs args)
            {
                INetworkBuilder builder = sender as INetworkBuilder;

                if (builder != null)
                {
                    builder.DeviceRemoved -= OnDeviceRemoved;
                    RaiseDeviceRemovedEvent(args);
                }
            }

            /// <summary>
            /// Calls the one-argument OnDeviceAdded overload, which raises the proxy's own event;
            /// the two-argument form is this subscription handler.
            /// </summary>
            private void OnDeviceAdded(object sender, ResultEventArgs args)
            {
                INetworkBuilder builder = sender as INetworkBuilder;

                if (builder != null)
                {
                    builder.DeviceAdded -= OnDeviceAdded;
                    OnDeviceAdded(args);
                }
            }

            /// <summary>
            /// Has no sender check and does not detach, so every join is relayed until
            /// OnNetworkClosed removes this subscription.
            /// </summary>
            private void OnDeviceJoined(object sender, ResultEventArgs args)
            {
                OnDeviceJoined(args);
            }

            /// <summary>
            /// Removes both subscriptions made by OpenNetwork before relaying the close result.
            /// </summary>
            private void OnNetworkClosed(object sender, ResultEventArgs args)
            {
                INetworkBuilder builder = sender as INetworkBuilder;
                if (builder != null)
                {
                    builder.DeviceJoined -= OnDeviceJoined;
                    builder.NetworkClosed -= OnNetworkClosed;
                    OnNetworkClosed(args);
                }
            }
        #endregion
        #region "EventDispatchers"

        /// <summary>
        /// The null-conditional invoke reads the delegate once, so raising with no subscribers is a
        /// no-op rather than a NullReferenceException.
        /// </summary>
        private void OnNetworkClosed(ResultEventArgs args)
        {
            _networkClosed?.Invoke(this, args);
        }

            private void OnDeviceJoined(ResultEventArgs args)
            {
               _deviceJoined?.Invoke(this, args);
            }

            private void OnDeviceAdded(ResultEventArgs args)
            {
               _deviceAdded?.Invoke(this, args);
            }

            /// <summary>
            /// Builds the event args here, so both the builder-relayed path and the no-builder
            /// failure path produce identical argument objects.
            /// </summary>
            private void OnAddedToOpenNetwork(bool result, AddedToNetworkStep step)
            {
               _addedToOpenNetwork?.Invoke(this, new AddedToNetworkEventArgs(result,step));
            }

            private void RaiseDeviceRemovedEvent(ResultEventArgs args)
            {
               _deviceRemoved?.Invoke(this,args);
            }

            /// <summary>
            /// Used both for the builder's relayed scan result and for the immediate failure in
            /// ScanArea.
            /// </summary>
            private void RaiseAreaScannedEvent(ResultEventArgs args)
            {
               _areaScanned?.Invoke(this,args);
            }
        #endregion
    }
}
