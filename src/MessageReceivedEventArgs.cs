/*
 * Event payload holding one received CommunicationMessage, assigned through its property after
 * construction.
 */
using CommLayerInterface;
using System;

namespace CommLayer
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public CommunicationMessage Message { get; set; }

        public MessageReceivedEventArgs()
        {
        }
    }
}
