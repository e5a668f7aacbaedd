using System;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Type and model of a device
    /// </summary>
    public class DeviceInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public DeviceInfoEventArgs(DeviceInfo type, bool result, string modelIdentifier)
        {
            Type = type;
            Result = result;
            ModelIdentifier = modelIdentifier;
        }

        /// <summary>
        /// Gets the type of the device
        /// </summary>
        public DeviceInfo Type { get; }

        /// <summary>
        /// Gets whether the device answered
        /// </summary>
        public bool Result { get; }

        /// <summary>
        /// Gets the model of the device
        /// </summary>
        public string ModelIdentifier { get; }
    }
}
