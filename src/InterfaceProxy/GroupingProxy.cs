/*
 * Routes grouping requests for network nodes to the communication handler that the manager returns
 * for the node's type, provided that handler implements IGrouping, and re-raises its results as
 * this proxy's own events. Most public operations first check that the nodes share one type, store
 * the resolved handler in _grouping, subscribe a private handler to the matching IGrouping event,
 * then start the operation and return its immediate bool. When the plugin raises that event, the
 * private handler unsubscribes itself and forwards the bool result through an overload that raises
 * the public event. Every call overwrites _grouping, so each unsubscribe acts on the handler
 * stored by the latest call.
 */
using System;
using CommLayerInterface;
using NetworkLayout;
using Utility.EventArgs;

namespace CommLayer.InterfaceProxy
{
    public class GroupingProxy
    {
        private readonly ICommunicationManager _commManager;

        /// <summary>
        /// Handler resolved by the most recent call; null when that call found no IGrouping
        /// implementation.
        /// </summary>
        private IGrouping _grouping;

        public GroupingProxy(ICommunicationManager commManager)
        {
            _commManager = commManager;
        }

        public event EventHandler<ResultEventArgs> GroupsQueried;

        public event EventHandler<ResultEventArgs> DeviceAddedToGroup;

        public event EventHandler<ResultEventArgs> DeviceRemovedFromGroup;

        public event EventHandler<ResultEventArgs> GroupRemoved;

        /// <summary>
        /// Returns false for a null node or a handler without IGrouping, otherwise defers to the
        /// plugin. It also sets _grouping as a side effect, which QueryGroups relies on.
        /// </summary>
        public bool QueryGroupsAllowed(NetworkNode node)
        {
            if (node == null)
            {
                return false;
            }

            ICommHandler handler = _commManager.GetCommunicationHandler(node.Type);
            _grouping = handler as IGrouping;

            return _grouping != null && _grouping.QueryGroupsAllowed(node);
        }

        public bool QueryGroups(NetworkNode node)
        {
            // This check leaves _grouping holding the resolved handler, so the subscription below
            // needs no second lookup.
            if (!QueryGroupsAllowed(node))
            {
                throw new NotSupportedException(Strings.GroupingProxyPluginDoesNotSupportQuery_msg);
            }

            // The subscription is added before the query starts so a result raised during
            // QueryGroups is not missed.
            _grouping.GroupsQueried += OnGroupQueried;
            return _grouping.QueryGroups(node);
        } 

        public bool AddToNewGroup(NetworkNode network, NetworkNode device, GroupType type)
        {
            // A type mismatch returns false before any handler is looked up, so no event
            // subscription is made.
            if (network.Type != device.Type)
            {
                return false;
            }

            ICommHandler handler = _commManager.GetCommunicationHandler(device.Type);
            _grouping = handler as IGrouping;

            if (_grouping == null)
            {
                return false;
            }

            // The completion is reported later through the DeviceAddedToGroup event; the returned
            // bool only reflects whether the plugin accepted the request.
            _grouping.DeviceAddedToGroup += OnDeviceAddedToGroup;
            return _grouping.AddToNewGroup(network, device, type);
        }

        public bool AddToGroup(NetworkNode device, NetworkNode group)
        {
            if (device.Type != group.Type)
            {
                return false;
            }

            ICommHandler handler = _commManager.GetCommunicationHandler(device.Type);
            _grouping = handler as IGrouping;

            if (_grouping == null)
            {
                return false;
            }

            _grouping.DeviceAddedToGroup += OnDeviceAddedToGroup;
            return _grouping.AddToGroup(device, group);
        }

        public bool RemoveFromGroup(NetworkNode node, NetworkNode group)
        {
            if (node.Type != group.Type)
            {
                return false;
            }

            ICommHandler handler = _commManager.GetCommunicationHandler(node.Type);
            _grouping = handler as IGrouping;

            if (_grouping == null)
            {
                return false;
            }

            _grouping.DeviceRemovedFromGroup += OnDeviceRemovedFromGroup;
            return _grouping.RemoveFromGroup(node, group);
        }

        public bool MoveToGroup(NetworkNode node, NetworkNode originGroup, NetworkNode destinationGroup)
        {
            // All three nodes must share one type, since a single handler serves the whole move.
            if (node.Type != originGroup.Type || originGroup.Type != destinationGroup.Type)
            {
                return false;
            }

            ICommHandler handler = _commManager.GetCommunicationHandler(node.Type);
            _grouping = handler as IGrouping;

            if (_grouping == null)
            {
                return false;
            }

            // A move reports its completion through DeviceAddedToGroup, not a separate event.
            _grouping.DeviceAddedToGroup += OnDeviceAddedToGroup;
            return _grouping.MoveToGroup(node, originGroup, destinationGroup);
        }

        public bool RemoveGroup(NetworkNode network, NetworkNode group)
        {
            // These null checks run before the Type comparison, which would otherwise dereference
            // the arguments.
            if (network == null)
            {
                throw new ArgumentNullException(Strings.GroupingProxyNetworkNodeNullArgumentException_msg);
            }

            if (group == null)
            {
                throw new ArgumentNullException(Strings.GroupingProxyGroupNodeNullArgumentException_msg);
            }

            if (network.Type != group.Type)
            {
                return false;
            }

            ICommHandler handler = _commManager.GetCommunicationHandler(network.Type);
            _grouping = handler as IGrouping;

            if (_grouping == null)
            {
                return false;
            }

            _grouping.GroupRemoved += OnGroupRemoved;
            return _grouping.RemoveGroup(network, group);
        }

        /// <summary>
        /// Subscribes to no event, and returns silently when the handler lacks IGrouping.
        /// </summary>
        public void ClearGroups(NetworkNode network)
        {
            ICommHandler handler = _commManager.GetCommunicationHandler(network.Type);

            _grouping = handler as IGrouping;
            if (_grouping == null)
            {
                return;
            }

            _grouping.ClearGroups(network);
        }

        /// <summary>
        /// One-shot relay: detaches itself from _grouping and passes only the bool result on, so
        /// each subscription forwards a single completion.
        /// </summary>
        private void OnGroupQueried(object sender, ResultEventArgs args)
        {
            if (_grouping != null)
            {
                _grouping.GroupsQueried -= OnGroupQueried;
                OnGroupQueried(args.Result);
            }
        }

        private void OnDeviceAddedToGroup(object sender, ResultEventArgs args)
        {
            if (_grouping != null)
            {
                _grouping.DeviceAddedToGroup -= OnDeviceAddedToGroup;
                OnDeviceAddedToGroup(args.Result);
            }
        }

        private void OnDeviceRemovedFromGroup(object sender, ResultEventArgs args)
        {
            if (_grouping != null)
            {
                _grouping.DeviceRemovedFromGroup -= OnDeviceRemovedFromGroup;
                OnDeviceRemovedFromGroup(args.Result);
            }
        }

        private void OnGroupRemoved(object sender, ResultEventArgs args)
        {
            if (_grouping != null)
            {
                _grouping.GroupRemoved -= OnGroupRemoved;
                OnGroupRemoved(args.Result);
            }
        }

        /// <summary>
        /// Raises GroupsQueried with this proxy as sender; with no subscribers the result is
        /// dropped.
        /// </summary>
        private void OnGroupQueried(bool result)
        {
            if (GroupsQueried == null)
            {
                return;
            }

            GroupsQueried(this, new ResultEventArgs(result));
        }

        /// <summary>
        /// Shared by AddToNewGroup, AddToGroup and MoveToGroup completions.
        /// </summary>
        private void OnDeviceAddedToGroup(bool result)
        {
            if (DeviceAddedToGroup == null)
            {
                return;
            }

            DeviceAddedToGroup(this, new ResultEventArgs(result));
        }

        /// <summary>
        /// Raises DeviceRemovedFromGroup with a fresh ResultEventArgs carrying the plugin's bool
        /// result.
        /// </summary>
        private void OnDeviceRemovedFromGroup(bool result)
        {
            if (DeviceRemovedFromGroup == null)
            {
                return;
            }

            DeviceRemovedFromGroup(this, new ResultEventArgs(result));
        }

        /// <summary>
        /// Raises GroupRemoved only when at least one listener is attached.
        /// </summary>
        private void OnGroupRemoved(bool result)
        {
            if (GroupRemoved == null)
            {
                return;
            }

            GroupRemoved(this, new ResultEventArgs(result));
        }
    }
}
