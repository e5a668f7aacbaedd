/*
 * Contract for the driver of an interface device that a caller hands to the communication layer.
 * The driver connects and disconnects, sends messages, lists ports and interfaces, and reports
 * received messages, connection changes, log lines and progress through events.
 */
using System;
using System.Collections.Generic;

namespace CommLayerInterface
{
    /// <summary>
    /// Driver of an interface device, handed in by the caller of the communication layer
    /// </summary>
    public interface ICommHandler : IDisposable
    {
        /// <summary>
        /// The event carries no message; GetLastMessage is the member that returns one.
        /// </summary>
        event EventHandler MessageReceivedEvent;
        event EventHandler<ConnectionEventArgs> ConnectionStatusChanged;
        event EventHandler<LogEventArgs> LogMessageEvent;
        event EventHandler<StringEventArgs> UpdateProgress;

        bool SniffingAvailable { get; }
        CommunicationSetting Settings { get; set; }

        CommunicationMessage GetLastMessage();
        void Send(CommunicationMessage message);
        void AbortCommunication(bool abort);
        Commands GetCommands();
        List<string> GetDeviceAddresses();
        string GetApplication();
        string GetApplicationUniqueId();
        string GetVersion();
        byte? GetHardwareVersion();
        void ShowSettingsWindow();
        InterfaceConnectionStatus Connect();
        bool Disconnect();
        /// <summary>
        /// Unlike Connect, which returns only the state, this also gives the port and device
        /// address.
        /// </summary>
        ConnectionStatus GetConnectionStatus();
        bool IsUsbInterfaceDetected();
        bool FindSelectedPort(string port, string interfaceName);
        ItemValue[] GetConnectedPorts();
        ItemValue GetFirstConnectedInterface();
        ItemValue GetPortOfFirstConnectedInterface();
    }
}
