using System;
using CommLayerInterface;
using NetworkLayout;
using Utility;

namespace CommLayer.InterfaceProxy
{
    /// <summary>
    /// The driver is taken from CurrentCommType at construction and never re-resolved. Without
    /// IDiscover, Discover and Identify report Status.Error synchronously, and the abort methods
    /// return false.
    /// </summary>
    public class DiscoverProxy
    {
        private readonly IDiscover _discover;

        public DiscoverProxy(ICommunicationManager commManager)
        {
            var commHandler = commManager.GetCommunicationHandler(commManager.CurrentCommType);
            _discover = commHandler as IDiscover;
        }

        public event EventHandler<DiscoverResultEventArgs> DiscoveryDone;
        public event EventHandler<DiscoverStatusEventArgs> DiscoverStatusEvent;

        public event EventHandler<IdentifyResultEventArgs> IdentifyDone;
        public event EventHandler<IdentifyStatusEventArgs> IdentifyStatusEvent;

        public void Discover(NetworkNode node)
        {
            if (_discover == null)
            {
                Discover_DiscoveryDone(new DiscoverResultEventArgs(Status.Error));
                return;
            }

            // Subscribing before the threaded start ensures a quick completion is still relayed.
            _discover.DiscoverStatusEvent += Discover_DiscoverStatusEvent;
            _discover.DiscoveryDone += Discover_DiscoveryDone;

            Threading.ThreadedExecution(() => _discover.Discover(node), 21600);
        }

        public void Identify(NetworkNode node)
        {
            if (_discover == null)
            {
                Identify_IdentifyDone(new IdentifyResultEventArgs(Status.Error));
                return;
            }

            _discover.IdentifyStatusEvent += Identify_IdentifyStatusEvent;
            _discover.IdentifyDone += Identify_IdentifyDone;

            Threading.ThreadedExecution(() => _discover.Identify(node), 21591);
        }
        
        public bool AbortDiscover()
        {
            if (_discover != null)
            {
                // Only the status relay is dropped. DiscoveryDone stays attached so the driver's
                // final result is still forwarded and detaches both handlers.
                _discover.DiscoverStatusEvent -= Discover_DiscoverStatusEvent;
                return _discover.AbortDiscover();
            }

            return false;
        }

        public bool AbortIdentify()
        {
            if (_discover != null)
            {
                _discover.IdentifyStatusEvent -= Identify_IdentifyStatusEvent;
                return _discover.AbortIdentify();
            }

            return false;
        }

        public bool AbortSupported()
        {
            if (_discover != null)
            {
                return _discover.AbortSupported();
            }

            return false;
        }

        #region Discover
        /// <summary>
        /// Removing both handlers makes each Discover call forward exactly one result.
        /// </summary>
        private void Discover_DiscoveryDone(object sender, DiscoverResultEventArgs eventArgs)
        {
            _discover.DiscoveryDone -= Discover_DiscoveryDone;
            _discover.DiscoverStatusEvent -= Discover_DiscoverStatusEvent;
            Discover_DiscoveryDone(eventArgs);
        }

        private void Discover_DiscoverStatusEvent(object sender, DiscoverStatusEventArgs eventArgs)
        {
            if (DiscoverStatusEvent == null)
            {
                return;
            }
            DiscoverStatusEvent(this, eventArgs);
        }

        private void Discover_DiscoveryDone(DiscoverResultEventArgs args)
        {
            if (DiscoveryDone == null)
            {
                return;
            }
            DiscoveryDone(this, args);
        }
        #endregion

        #region Identify
        private void Identify_IdentifyDone(object sender, IdentifyResultEventArgs eventArgs)
        {
            // Same cleanup as Discover_DiscoveryDone, for the identify pair of events.
            _discover.IdentifyDone -= Identify_IdentifyDone;
            _discover.IdentifyStatusEvent -= Identify_IdentifyStatusEvent;
            Identify_IdentifyDone(eventArgs);
        }

        private void Identify_IdentifyStatusEvent(object sender, IdentifyStatusEventArgs eventArgs)
        {
            if (IdentifyStatusEvent == null)
            {
                return;
            }
            IdentifyStatusEvent(this, eventArgs);
        }

        private void Identify_IdentifyDone(IdentifyResultEventArgs args)
        {
            if (IdentifyDone == null)
            {
                return;
            }
            IdentifyDone(this, args);
        }
        #endregion
    }
}
