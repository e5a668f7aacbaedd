using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommLayerInterface;
using NetworkLayout;
using Utility;
using static CommLayer.Util;

namespace CommLayer
{
    /// <summary>
    /// The Communication Layer
    /// </summary>
    public class CommunicationLayer : ICommunicationLayer
    {
        private ICommHandler _commHandler;
        private MessageSender _sender;
        private MessageReceiver _receiver;

        /// <summary>
        /// _numberOfMessages counts sends while tracking and counting, or in feature mode.
        /// _numberOfOtherMessages counts the remaining sends while tracking.
        /// _numberOfMessagesBeforeStart is the sender queue at TrackStart, and each answer lowers
        /// it by one.
        /// </summary>
        private int _numberOfMessages,
            _numberOfOtherMessages,
            _numberOfMessagesBeforeStart;

        /// <summary>
        /// _tracking holds from TrackStart to TrackStop. Clearing _trackCounting makes later sends
        /// count as other messages, and it also lets progress be reported.
        /// </summary>
        private bool _tracking,
            _trackCounting;

        /// <summary>
        /// With n features the progress range is split into n equal slices. _currentHandledFeature
        /// picks the slice being filled.
        /// </summary>
        private int _amountOfFeatures,
            _currentHandledFeature;

        public DataCollector Collector { get; private set; } = new DataCollector();


        /// <summary>
        /// internal constructor not used externaly, external user should use Factory
        /// </summary>
        internal CommunicationLayer()
        {
        }

        /// <summary>
        /// This event is invoked when a new message arrives.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// This event is invoked to update the progress status limited between 0 and 1 based on the track counter.
        /// </summary>
        public event EventHandler<ProgressStatusEventArgs> ProgressReceiver;

        /// <summary>
        /// This event is invoked when the connection status changes
        /// </summary>
        public event EventHandler<ConnectionEventArgs> ConnectionStatusChanged;

        /// <summary>
        /// This event is invoked when there is a log message 
        /// </summary>
        public event EventHandler<LogEventArgs> LogMessageEvent;

        /// <summary>
        /// This event is invoked when there is a sniffing data event
        /// e1 = device
        /// e2 = sniffing message
        /// e3 = feedback message
        /// </summary>
        public event EventHandler<SniffingDataEventArgs> SniffingDataEvent;

        /// <summary>
        /// The type of protocol.
        /// </summary>
        public CommType ProtocolType { get; private set; }

        /// <summary>
        /// Gets a value indicating if sniffing is available for the current communication protocol
        /// </summary>
        public bool SniffingAvailable => _commHandler.SniffingAvailable;

        /// <summary>
        /// Set the communication settings
        /// </summary>
        /// <param name="settings"> The communication settings</param>
        /// <exception cref="NullReferenceException"></exception>
        public void SetCommunicationSettings(CommunicationSetting settings)
        {
            // The settings live on the handler, so SetProtocol must already have set one.
            if (_commHandler == null)
                throw new NullReferenceException(Strings.CommunicationSetting);

            _commHandler.Settings = settings;
        }

        /// <summary>
        /// Gets the communication settings
        /// </summary>
        /// <returns> The communication settings </returns>
        /// <exception cref="NullReferenceException"></exception>
        public CommunicationSetting GetCommunicationSettings()
        {
            if (_commHandler == null)
                throw new NullReferenceException(Strings.CommunicationSetting);

            return _commHandler.Settings;
        }

        /// <summary>
        /// Sets the communication protocol.
        /// This method must be called before any use of the communication layer.
        /// </summary>
        /// <param name="type"> The protocol type to set. </param>
        /// <param name="handler"> The handler that handles the communication </param>
        public void SetProtocol(CommType type, ICommHandler handler)
        {
            // Detach from the old handler before replacing it; otherwise its events would keep
            // reaching this layer.
            if (_commHandler != null)
            {
                UnSubscribe();
                ProtocolType = type;
                _commHandler = handler;
            }
            else
            {
                ProtocolType = type;
                _commHandler = handler;
            }

            // A new sender and receiver are made per handler. UnSubscribe later removes the
            // receiver subscription made here.
            if (_commHandler != null)
            {
                _commHandler.ConnectionStatusChanged += Handler_ConnectionStatusChanged;
                _commHandler.LogMessageEvent += Handler_LogMessageEvent;
                _sender = new MessageSender(_commHandler);
                _receiver = new MessageReceiver(_commHandler);
                _receiver.MessageReceived += Handler_MessageReceived;
            }
        }

        /// <summary>
        /// Stops the issuing, send, receiving, and handling of messages.
        /// </summary>
        public void Stop()
        {
            // Requires that SetProtocol set a handler, because _receiver and _sender are used
            // without a null check. Events are detached first so nothing is forwarded during
            // shutdown.
            if (_commHandler != null)
                UnSubscribe();

            _receiver.Running = false;
            _sender.Running = false;

            // StopSniffing reads SniffingAvailable through the handler, so it must run before
            // Dispose.
            StopSniffing();

            _commHandler?.Dispose();
        }

        /// <summary>
        /// Tells the CommunicationLayer to abort the communication with the device.
        /// </summary>
        /// <param name="abort">True to abort the communication</param>
        public void AbortCommunication(bool abort)
        {
            // The handler gets the flag either way; only true also aborts the sender.
            if (abort)
            {
                _sender.Abort();
            }

            _commHandler.AbortCommunication(abort);
        }

        /// <summary>
        /// Logs the message on the data collector
        /// </summary>
        /// <param name="message"> The message containing the logging message</param>
        public void LoggingMessage(CommunicationMessage message)
        {
            Collector.LoggingMessage(message);
        }

        /// <summary>
        /// The single command byte is widened into Cmd[0] and addressed to a Control node. Going
        /// through SendMessage means tracking counts it like any other message.
        /// </summary>
        public void SendControlCommand(byte cmd, byte[] data)
        {
            var cmdMessage = new CommunicationMessage {Node = new NetworkNode(NetworkLayout.ProtocolType.Control), Cmd = new int[1]};
            cmdMessage.Cmd[0] = cmd;
            cmdMessage.Type = MessageType.Control;
            cmdMessage.Data = data;

            SendMessage(cmdMessage);
        }

        /// <summary>
        /// Returns a DataTable of the avaliable commands in the communication.
        /// Each row is a command.
        /// </summary>
        /// <returns>Returns a DataTable of the avaliable commands in the communication</returns>
        public Commands GetCommands()
        {
            if (_commHandler != null)
            {
                var commands = _commHandler.GetCommands();
                // CopyToDataTable throws on an empty sequence, so an empty table returns a fresh
                // Commands instead of being sorted.
                if (commands.CommandsTable.Rows.Count == 0)
                    return new Commands();
                // Rows are ordered by the Appid column, read as int.
                commands.CommandsTable = commands.CommandsTable
                    .AsEnumerable()
                    .OrderBy(x => x.Field<int>(nameof(Commands.Appid)))
                    .CopyToDataTable();
                return commands;
            }

            return new Commands();
        }

        /// <summary>
        /// returns a list of avaliable device address in the communication.
        /// </summary>
        /// <returns>Array of device address</returns>
        public List<string> DeviceAddresses()
        {
            if (_commHandler != null)
                return _commHandler.GetDeviceAddresses();
            return new List<string>();
        }

        /// <summary>
        /// Returns the connected application name.
        /// </summary>
        /// <returns>The application name as a string if an application is connected, null otherwise</returns>
        public string GetApplication()
        {
            if (_commHandler != null)
                return _commHandler.GetApplication();
            return null;
        }

        public string GetApplicationUniqueId()
        {
            if (_commHandler != null)
                return _commHandler.GetApplicationUniqueId();
            return null;
        }

        /// <summary>
        /// Returns the version of the connected application
        /// </summary>
        /// <returns> The version as a string if an application is connected, null otherwise</returns>
        public string GetVersion()
        {
            if (_commHandler != null)
                return _commHandler.GetVersion();
            return null;
        }

        /// <summary>
        /// Returns the hardware version of the connected hardware platform
        /// </summary>
        /// <returns>The hardware version of a connected hardware platform, null otherwise</returns>
        public byte? GetHardwareVersion()
        {
            if (_commHandler != null)
                return _commHandler.GetHardwareVersion();
            return null;
        }

        /// <summary>
        /// Reveals the settings of the current protocol
        /// </summary>
        public void ShowSettingsWindow()
        {
            if (_commHandler != null)
                _commHandler.ShowSettingsWindow();
        }

        /// <summary>
        /// Starts tracking nontracking messages, wont track messages created after this call
        /// </summary>
        /// <param name="amountOfFeatures">Amount of features, required for handling multipart commands</param>
        public void TrackStart(int amountOfFeatures)
        {
            TrackStart();
            _currentHandledFeature = 0;
            _amountOfFeatures = amountOfFeatures;
        }

        /// <summary>
        /// Starts tracking nontracking messages, wont track messages created after this call
        /// Continous progress status is disabled
        /// </summary>
        public void TrackStart()
        {
            // A repeated call while tracking keeps the first snapshot. TrackStart(int) still
            // resets the feature fields afterwards.
            if (!_tracking)
            {
                // Answers to messages already queued here are not part of the progress; no
                // progress is reported until all of them have arrived.
                _numberOfMessagesBeforeStart = _sender.MessageCount();
                _trackCounting = true;
                _tracking = true;

                if (ProgressReceiver == null) return;

                ProgressReceiver(this, new ProgressStatusEventArgs {Progress = ProgressStart});
            }
        }

        /// <summary>
        /// Stops the sets flag for message tracking
        /// </summary>
        public void TrackStopCounting()
        {
            _trackCounting = false;
        }

        /// <summary>
        /// Stops the tracking nontracking messages.
        /// Messages created before the call are not tracked.
        /// </summary>
        public void TrackStop()
        {
            // _numberOfMessagesBeforeStart and _currentHandledFeature are left as they are; only
            // TrackStart(int) resets the feature index.
            _trackCounting = false;

            _numberOfMessages = 0;
            _numberOfOtherMessages = 0;
            _tracking = false;
            _amountOfFeatures = 0;
        }

        /// <summary>
        /// Connects the communication layer to the device.
        /// </summary>
        /// <returns> The status of the connection. </returns>
        public InterfaceConnectionStatus Connect()
        {
            if (_commHandler != null)
                return _commHandler.Connect();
            return InterfaceConnectionStatus.Unexpected;
        }

        /// <summary>
        /// Disconnects the communication layer from the device.
        /// </summary>
        public bool Disconnect()
        {
            if (_commHandler != null)
                return _commHandler.Disconnect();
            return false;
        }

        /// <summary>
        /// Gets the conteneted status
        /// </summary>
        /// <returns>Connect status, port and device address</returns>
        public ConnectionStatus GetConnectionStatus()
        {
            if (_commHandler != null)
                return _commHandler.GetConnectionStatus();
            return new ConnectionStatus(InterfaceConnectionStatus.Unexpected, string.Empty, string.Empty);
        }

        /// <summary>
        /// Start sniffing or spying
        /// Information about data sent from current device is displayed in SniffingDataEvent
        /// </summary>
        public void StartSniffing()
        {
            if (SniffingAvailable)
            {
                if (_commHandler is ISniffer sniffer)
                {
                    sniffer.SniffingDataEvent += Handler_SniffingDataEvent;
                    sniffer.StartSniffer();
                }
            }
        }

        /// <summary>
        /// Stop sniffing or spying
        /// </summary>
        public void StopSniffing()
        {
            if (SniffingAvailable)
            {
                if (_commHandler is ISniffer sniffer)
                {
                    sniffer.SniffingDataEvent -= Handler_SniffingDataEvent;
                    sniffer.StopSniffer();
                }
            }
        }

        /// <summary>
        /// Gets the communication handler
        /// </summary>
        /// <returns>Communication handler</returns>
        public ICommHandler GetCommunicationHandler()
        {
            return _commHandler;
        }

        public void SendMessage(CommunicationMessage message)
        {
            // Without a handler the message is answered at once with NotConnectedError and a
            // one-byte Data, so callers still get a reply. It is not counted for tracking.
            if (_commHandler != null) //the handler has to be set
                _sender.Send(message);
            else
            {
                message.Result = Result.NotConnectedError;
                message.Data = new byte[1];
                if (MessageReceived != null)
                    MessageReceived(this, new MessageReceivedEventArgs {Message = message});
                return;
            }

            // Counted sends form the progress denominator; other sends are subtracted from the
            // queue length when progress is computed.
            if (_tracking && (_trackCounting || _amountOfFeatures > 0))
                _numberOfMessages++;
            else if (_tracking) _numberOfOtherMessages++;
        }

        /// <summary>
        /// Sniffing handler
        /// </summary>
        /// <param name="e">Sniffing event arg containing information whether sniffing message is valid</param>
        private void Send_SniffingDataEvent(SniffingDataEventArgs e)
        {
            if (SniffingDataEvent == null)
                return;

            SniffingDataEvent(this, e);
        }

        /// <summary>
        /// Release subcribing
        /// </summary>
        private void UnSubscribe()
        {
            // Must run before _commHandler and _receiver are replaced, because it detaches from
            // the current ones.
            if (_commHandler == null)
                return;

            _commHandler.ConnectionStatusChanged -= Handler_ConnectionStatusChanged;
            _receiver.MessageReceived -= Handler_MessageReceived;
            _commHandler.LogMessageEvent -= Handler_LogMessageEvent;
        }

        /// <summary>
        /// Handles messages received in the receiving thread, and invokes the events accordingly.
        /// This method handles messages in a duplex communication. Events are defined in ICommunicationLayer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handler_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Progress is computed only while tracking, after counting stopped or in feature mode,
            // and only once the messages queued before TrackStart are drained.
            if (_tracking && (!_trackCounting || _amountOfFeatures > 0) && _numberOfMessagesBeforeStart == 0)
            {
                double currentProgress;

                // current progress; 1 - remaining messages to be sent divided by sent messages
                double remainingMessages = _sender.MessageCount() - _numberOfOtherMessages;
                // Example: 10 counted, 4 still queued and 1 other gives 3 remaining, so progress
                // is 1 - 3/10 = 70% of ProgressComplete. With nothing counted the progress is
                // complete.
                if (_numberOfMessages != 0)
                    currentProgress = ProgressComplete -
                                     remainingMessages / _numberOfMessages * ProgressComplete;
                else
                    currentProgress = ProgressComplete;

                // Example: 4 features, index 1 and slice progress 0.8 of ProgressComplete give
                // 0.8/4 + 1/4 = 0.45. The index moves on when the queue, less other messages, is
                // empty.
                if (_amountOfFeatures > 0)
                {
                    currentProgress = currentProgress / _amountOfFeatures +
                                     ProgressComplete / _amountOfFeatures * _currentHandledFeature;

                    if ((int) remainingMessages == 0)
                        _currentHandledFeature++;
                }

                // Remaining can exceed the counted messages, which would give a negative value, so
                // the result is clamped between ProgressStart and ProgressComplete.
                currentProgress = Math.Max(ProgressStart, currentProgress);
                currentProgress = Math.Min(ProgressComplete, currentProgress);

                if (ProgressReceiver != null)
                    ProgressReceiver(this, new ProgressStatusEventArgs {Progress = currentProgress});

                // Passing ProgressEnd ends tracking by itself, which also clears the feature
                // count.
                if (currentProgress > ProgressEnd)
                    TrackStop();
            }

            //message is processed no matter what
            if (_numberOfMessagesBeforeStart > 0)
                _numberOfMessagesBeforeStart--;

            // Every answer reaches the collector before listeners, whether or not tracking is on.
            Collector.MessageReceived(e.Message);

            if (MessageReceived != null)
                MessageReceived(this, e);
        }

        /// <summary>
        /// Forwards log messages of the communication handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handler_LogMessageEvent(object sender, LogEventArgs e)
        {
            if (LogMessageEvent == null)
                return;

            LogMessageEvent(this, e);
        }

        private void Handler_SniffingDataEvent(object sender, SniffingDataEventArgs e)
        {
            Send_SniffingDataEvent(e);
        }

        private void Handler_ConnectionStatusChanged(object sender, ConnectionEventArgs e)
        {
            if (ConnectionStatusChanged == null)
                return;

            ConnectionStatusChanged(this, e);
        }
    }
}
