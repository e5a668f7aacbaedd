/*
 * Forwards a network status check to the communication handler that was current when the proxy was
 * built, if that handler supports DALI settings. The handler's completion event is hooked for each
 * request and unhooked when it fires, and the result is re-raised from the proxy to its own
 * subscribers.
 */
using System;
using CommLayerInterface;

namespace CommLayer.InterfaceProxy
{
    public class DaliSettingsProxy
    {
        private readonly IDaliSettings _daliSettings;

        public DaliSettingsProxy(ICommunicationManager commManager)
        {
            var type = commManager.CurrentCommType;
            // The handler type is fixed here; if the handler does not implement IDaliSettings the
            // field is null and every check is silently skipped.
            _daliSettings = commManager.GetCommunicationHandler(type) as IDaliSettings;
        }

        public event EventHandler<NetworkStatusEventArgs> NetworkStatusChecked;

        public void CheckNetworkSatus(NetworkLayout.NetworkNode node)
        {
            if (_daliSettings != null)
            {
                // Subscribing before starting the check means a completion raised during the call
                // is still caught.
                _daliSettings.NetworkStatusCheckDone += _daliSettings_NetworkStatusCheckDone;
                _daliSettings.CheckNetworkStatus(node);
            }
        }

        private void _daliSettings_NetworkStatusCheckDone(object sender, NetworkStatusEventArgs e)
        {
            if (_daliSettings != null)
            {
                // Unhooking here keeps one subscription per completed check, so later checks do
                // not forward duplicates.
                _daliSettings.NetworkStatusCheckDone -= _daliSettings_NetworkStatusCheckDone;
                NetworkStatusChecked_FwdToClients(e.Result);
            }
        }
        private void NetworkStatusChecked_FwdToClients(Result result)
        {
            if (NetworkStatusChecked != null)
            {
                NetworkStatusChecked(this, new NetworkStatusEventArgs(result));
            }
        }
    }
}
