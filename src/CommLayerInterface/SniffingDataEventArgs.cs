using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Message sniffed on the bus: the device, the sniffed message and the feedback to it
    /// </summary>
    public class SniffingDataEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public SniffingDataEventArgs(string device, CommunicationMessage message, CommunicationMessage feedback)
        {
            Device = device;
            Message = message;
            Feedback = feedback;
        }

        /// <summary>
        /// Gets the address of the device
        /// </summary>
        public string Device { get; }

        /// <summary>
        /// Gets the sniffed message
        /// </summary>
        public CommunicationMessage Message { get; }

        /// <summary>
        /// Gets the feedback to the message
        /// </summary>
        public CommunicationMessage Feedback { get; }
    }
}
