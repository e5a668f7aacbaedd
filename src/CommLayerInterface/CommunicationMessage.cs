using System;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Message sent to a device, or its answer
    /// </summary>
    public class CommunicationMessage
    {
        /// <summary>
        /// Gets or sets the kind of the message
        /// </summary>
        public MessageType Type { get; set; }

        /// <summary>
        /// Gets or sets the node the message is for
        /// </summary>
        public NetworkNode Node { get; set; }

        /// <summary>
        /// Gets or sets the data container
        /// </summary>
        public UInt16 DC { get; set; }

        /// <summary>
        /// Gets or sets the first address in the data container
        /// </summary>
        public byte Addr { get; set; }

        /// <summary>
        /// Gets or sets the number of bytes to read
        /// </summary>
        public byte NrOfBytes { get; set; }

        /// <summary>
        /// Gets or sets the bytes written or read
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets or sets the time the message is to be sent at
        /// </summary>
        public DateTime ScheduleTime { get; set; }

        /// <summary>
        /// Gets or sets the transaction the message belongs to
        /// </summary>
        public int TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the command ids
        /// </summary>
        public int[] Cmd { get; set; }

        /// <summary>
        /// Gets or sets the outcome answered by the device
        /// </summary>
        public Result Result { get; set; }
    }
}
