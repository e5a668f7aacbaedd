/*
 * Switches on the power supply for a node by resolving the communication handler for the node's
 * type; if that handler does not implement ICommunicationInterface, the call does nothing.
 */
using CommLayerInterface;
using NetworkLayout;

namespace CommLayer.InterfaceProxy
{
    public class CommunicationInterfaceProxy
    {
        readonly ICommunicationManager _commManager;

        public CommunicationInterfaceProxy(ICommunicationManager commManager)
        {
            _commManager = commManager;
        }
        

        public void EnablePowerSupply(NetworkNode node)
        {
            var handler = _commManager.GetCommunicationHandler(node.Type);
            var iface = handler as ICommunicationInterface;

            if (iface != null)
                iface.SwitchPowerSupply(true);
        }
    }
}
