/*
 * Routes software-version and device-info requests to the communication handler that matches each
 * node's type, then relays the asynchronous answers to the proxy's own events. Each request hooks
 * the handler's completion event, and the relay unhooks it before forwarding. When the handler
 * lacks IDeviceInfo, the failure event is raised at once, before the request method returns.
 */
using System;
using CommLayerInterface;
using Utility;

namespace CommLayer.InterfaceProxy
{
    public class DeviceInfoProxy
    {
        private readonly ICommunicationManager _commManager;
        private IDeviceInfo _deviceInfo;

        public DeviceInfoProxy(ICommunicationManager commManager)
        {
            _commManager = commManager;
        }

        public event EventHandler<StringEventArgs> SwVersionReturned;

        public void GetSoftwareVersion(NetworkLayout.NetworkNode node)
        {
            // The node's type is converted to a communication type, so nodes of different types
            // can reach different handlers.
            ICommHandler commHandler = _commManager.GetCommunicationHandler(node.Type.ToCommType());
            _deviceInfo = commHandler as IDeviceInfo;
            if (_deviceInfo == null)
            {
                // Clients still get an answer on this path: an empty version with a false result.
                SwVersionReturned_FwdToClients(string.Empty, false);
                return;
            }

            // The handler is hooked before the request so that an answer raised during the call is
            // not missed.
            _deviceInfo.SwVersionReturned += _deviceInfo_SwVersionReturned;
            _deviceInfo.GetSoftwareVersion(node);
        }

        public event EventHandler<DeviceInfoEventArgs> DeviceInfoReturned;

        public void GetDeviceInfo(NetworkLayout.NetworkNode node)
        {
            ICommHandler commHandler = _commManager.GetCommunicationHandler(node.Type.ToCommType());
            _deviceInfo = commHandler as IDeviceInfo;
            if (_deviceInfo == null)
            {
                // The failure answer uses DeviceInfo.Null, a false result and an empty model
                // identifier.
                DeviceInfoReturned_FwdToClients(NetworkLayout.DeviceInfo.Null, false, string.Empty);
                return;
            }

            _deviceInfo.DeviceInfoReturned += _deviceInfo_DeviceInfoReturned;
            _deviceInfo.GetDeviceInfo(node);
        }

        private void _deviceInfo_DeviceInfoReturned(object sender, DeviceInfoEventArgs args)
        {
            // The sender is used rather than _deviceInfo because the field is overwritten by every
            // new request and may already point to another handler.
            var deviceInfo = sender as IDeviceInfo;
            if (deviceInfo != null)
            {
                // Unhooking first limits the subscription to one answer per request.
                deviceInfo.DeviceInfoReturned -= _deviceInfo_DeviceInfoReturned;
                DeviceInfoReturned_FwdToClients(args.Type, args.Result, args.ModelIdentifier);
            }
        }

        private void DeviceInfoReturned_FwdToClients(NetworkLayout.DeviceInfo deviceInfo, bool result, string modelIdentifier)
        {
            // With no subscribers the answer is dropped.
            if (DeviceInfoReturned == null) return;
            DeviceInfoReturned(this, new DeviceInfoEventArgs(deviceInfo, result, modelIdentifier));
        }
        
        private void _deviceInfo_SwVersionReturned(object sender, StringEventArgs args)
        {
            var deviceInfo = sender as IDeviceInfo;
            if (deviceInfo != null)
            {
                deviceInfo.SwVersionReturned -= _deviceInfo_SwVersionReturned;
                SwVersionReturned_FwdToClients(args.Value, args.Result);
            }
        }

        private void SwVersionReturned_FwdToClients(string version, bool result)
        {
            if (SwVersionReturned == null) return;
            SwVersionReturned(this, new StringEventArgs(version, result));
        }
    }
}
