using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that can sniff the messages on its bus
    /// </summary>
    public interface ISniffer
    {
        event EventHandler<SniffingDataEventArgs> SniffingDataEvent;

        void StartSniffer();
        void StopSniffer();
    }
}
