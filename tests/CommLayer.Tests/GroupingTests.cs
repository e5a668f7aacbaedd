/*
 * Exercises GroupingProxy on the DaliTestBase bus, where device 0 starts in group 1. The
 * constructor records each result event as a string in order, so one list assertion checks which
 * operations raised events and with what result.
 */
using System;
using System.Collections.Generic;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using NetworkLayout;
using Xunit;

namespace CommLayer.Tests
{
    public class GroupingTests : DaliTestBase
    {
        private readonly GroupingProxy _proxy;
        private readonly List<string> _events = new List<string>();

        public GroupingTests()
        {
            _proxy = new GroupingProxy(Manager);
            _proxy.GroupsQueried += (s, e) => _events.Add("queried " + e.Result);
            _proxy.DeviceAddedToGroup += (s, e) => _events.Add("added " + e.Result);
            _proxy.DeviceRemovedFromGroup += (s, e) => _events.Add("removed " + e.Result);
            _proxy.GroupRemoved += (s, e) => _events.Add("group removed " + e.Result);
        }

        [Fact]
        public void GroupsOfTheDeviceChange()
        {
            Assert.True(_proxy.QueryGroupsAllowed(Node(0)));
            Assert.True(_proxy.QueryGroups(Node(0)));
            // The new group gets number 0 and is appended after the existing group 1.
            Assert.True(_proxy.AddToNewGroup(Root, Node(0), GroupType.Standard));
            Assert.Equal(new byte[] { 1, 0 }, Addressed.Groups);
            // Node(1) stands for group 1 here. After it is removed, adding the device back to
            // group 1 is answered False.
            Assert.True(_proxy.RemoveFromGroup(Node(0), Node(1)));
            Assert.False(_proxy.AddToGroup(Node(0), Node(1)));
            // Removing group 0 through the root leaves the device in no group.
            Assert.True(_proxy.RemoveGroup(Root, Node(0)));
            Assert.Empty(Addressed.Groups);

            Assert.Equal(new[] { "queried True", "added True", "removed True", "added False", "group removed True" }, _events);

            // LAN is only initialised here. A TCP node is refused even though it carries a
            // DALI-style address.
            Manager.InitProtocol(CommType.CommTypeLan, Device());
            Assert.False(_proxy.QueryGroupsAllowed(new NetworkNode(ProtocolType.TCP) { Address = new DaliAddress(0) }));
        }

        [Fact]
        public void MovingAndClearingChangeTheGroups()
        {
            // Giving Second address 1 and group 4 lets ClearGroups on the root be checked on a
            // device other than the one being moved.
            Second.ShortAddress = 1;
            Second.Groups.Add(4);

            // Device 0 moves from group 1 to group 4. Only one "added True" event is recorded for
            // the whole test, so ClearGroups raises none of the recorded events.
            Assert.True(_proxy.MoveToGroup(Node(0), Node(1), Node(4)));
            Assert.Equal(new byte[] { 4 }, Addressed.Groups);
            _proxy.ClearGroups(Root);

            Assert.Empty(Second.Groups);
            Assert.Equal(new[] { "added True" }, _events);
        }

        [Fact]
        public void NodesOfDifferentTypesNullNodesAndUnqueryableNodesAreRefused()
        {
            var lanGroup = new NetworkNode(ProtocolType.TCP);

            Assert.False(_proxy.AddToNewGroup(lanGroup, Node(0), GroupType.Standard));
            Assert.False(_proxy.AddToGroup(Node(0), lanGroup));
            Assert.False(_proxy.RemoveFromGroup(Node(0), lanGroup));
            Assert.False(_proxy.MoveToGroup(Node(0), Node(1), lanGroup));
            Assert.False(_proxy.RemoveGroup(Root, lanGroup));
            Assert.False(_proxy.QueryGroupsAllowed(null));
            // Address 7 holds no device, so querying throws instead of raising GroupsQueried.
            Assert.Throws<NotSupportedException>(() => _proxy.QueryGroups(Node(7)));
            Assert.Throws<ArgumentNullException>(() => _proxy.RemoveGroup(null, Node(1)));
            Assert.Throws<ArgumentNullException>(() => _proxy.RemoveGroup(Root, null));
            // None of the refusals or exceptions above raised an event.
            Assert.Empty(_events);
        }
    }
}
