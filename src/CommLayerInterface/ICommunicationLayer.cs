/*
 * Contract for the communication layer of one protocol, built around the ICommHandler passed to
 * SetProtocol. Most members mirror the handler's own members: settings, connect and disconnect,
 * commands, version and addresses. The layer adds message sending, sniffing, progress tracking and
 * a data collector, and it re-exposes received messages, progress, connection changes, log lines
 * and sniffed data as events.
 */
using System;
using System.Collections.Generic;
using CommLayer;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication layer of one protocol around its communication handler
    /// </summary>
    public interface ICommunicationLayer
    {
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
        event EventHandler<ProgressStatusEventArgs> ProgressReceiver;
        event EventHandler<ConnectionEventArgs> ConnectionStatusChanged;
        event EventHandler<LogEventArgs> LogMessageEvent;
        event EventHandler<SniffingDataEventArgs> SniffingDataEvent;

        CommType ProtocolType { get; }
        bool SniffingAvailable { get; }
        DataCollector Collector { get; }

        void SetCommunicationSettings(CommunicationSetting settings);
        CommunicationSetting GetCommunicationSettings();
        /// <summary>
        /// Sets both the protocol kind reported by ProtocolType and the handler the layer works
        /// through.
        /// </summary>
        void SetProtocol(CommType type, ICommHandler handler);
        void Stop();
        void AbortCommunication(bool abort);
        void LoggingMessage(CommunicationMessage message);
        void SendControlCommand(byte cmd, byte[] data);
        Commands GetCommands();
        List<string> DeviceAddresses();
        string GetApplication();
        string GetApplicationUniqueId();
        string GetVersion();
        byte? GetHardwareVersion();
        void ShowSettingsWindow();
        /// <summary>
        /// Two overloads start tracking: one with the number of features to count, one without.
        /// </summary>
        void TrackStart(int amountOfFeatures);
        void TrackStart();
        void TrackStopCounting();
        void TrackStop();
        InterfaceConnectionStatus Connect();
        bool Disconnect();
        ConnectionStatus GetConnectionStatus();
        void StartSniffing();
        void StopSniffing();
        ICommHandler GetCommunicationHandler();
        void SendMessage(CommunicationMessage message);
    }
}
