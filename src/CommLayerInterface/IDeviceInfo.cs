using System;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that can tell the version, type and model of a device
    /// </summary>
    public interface IDeviceInfo
    {
        event EventHandler<StringEventArgs> SwVersionReturned;
        event EventHandler<DeviceInfoEventArgs> DeviceInfoReturned;

        void GetSoftwareVersion(NetworkNode node);
        void GetDeviceInfo(NetworkNode node);
    }
}
