// Stand-in for an interface device and its bus, which are not here: it keeps a small
// state of its own and answers every call from that state and the call's input.
using System;
using System.Collections.Generic;
using System.Linq;
using CommLayerInterface;
using NetworkLayout;

namespace Stubs
{
    /// <summary>
    /// Stand-in for the driver of an interface device, with a memory of bytes per node, data container and address
    /// </summary>
    public class InterfaceDeviceStandIn : ICommHandler, ISniffer
    {
        private const int CommandSpace = -1;

        private readonly Dictionary<Tuple<int, int, int>, byte> _memory = new Dictionary<Tuple<int, int, int>, byte>();
        private CommunicationMessage _lastMessage;
        private bool _sniffing;

        public event EventHandler MessageReceivedEvent;
        public event EventHandler<ConnectionEventArgs> ConnectionStatusChanged;
        public event EventHandler<LogEventArgs> LogMessageEvent;
        public event EventHandler<StringEventArgs> UpdateProgress;
        public event EventHandler<SniffingDataEventArgs> SniffingDataEvent;

        /// <summary>
        /// Gets or sets the connected interfaces by name, each with its port; none means no interface is detected
        /// </summary>
        public List<KeyValuePair<string, string>> Interfaces { get; set; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Gets or sets whether the interface is connected
        /// </summary>
        public bool Connected { get; set; }

        /// <summary>
        /// Gets or sets the addresses of the devices on the bus
        /// </summary>
        public List<string> DeviceAddresses { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the ids of the commands the interface offers, in the order it lists them
        /// </summary>
        public List<int> CommandIds { get; set; } = new List<int>();

        public string Application { get; set; }
        public string ApplicationUniqueId { get; set; }
        public string Version { get; set; }
        public byte? HardwareVersion { get; set; }

        /// <summary>
        /// Gets or sets whether the communication was told to abort
        /// </summary>
        public bool Aborted { get; set; }

        public bool SniffingAvailable { get; set; } = true;

        public CommunicationSetting Settings { get; set; } = new CommunicationSetting();

        public CommunicationMessage GetLastMessage()
        {
            return _lastMessage;
        }

        /// <summary>
        /// Stores the data of a write, answers a read from what is stored, and raises the answer
        /// </summary>
        public void Send(CommunicationMessage message)
        {
            var answer = new CommunicationMessage
            {
                Type = message.Type,
                Node = message.Node,
                DC = message.DC,
                Addr = message.Addr,
                NrOfBytes = message.NrOfBytes,
                Cmd = message.Cmd,
                ScheduleTime = message.ScheduleTime,
                TransactionId = message.TransactionId,
                Data = message.Data,
                Result = Connected ? Result.Ok : Result.NotConnectedError
            };

            if (Connected)
            {
                var node = message.Node?.Address?.Value ?? 0;
                switch (message.Type)
                {
                    case MessageType.Write:
                        for (var i = 0; i < message.Data.Length; i++)
                        {
                            Store(node, message.DC, message.Addr + i, message.Data[i]);
                        }
                        break;
                    case MessageType.Set:
                        for (var i = 0; i < message.Cmd.Length; i++)
                        {
                            Store(node, CommandSpace, message.Cmd[i], message.Data[i]);
                        }
                        break;
                    case MessageType.Read:
                        answer.Data = Enumerable.Range(message.Addr, message.NrOfBytes).Select(a => Load(node, message.DC, a)).ToArray();
                        break;
                    case MessageType.Command:
                        answer.Data = message.Cmd.Select(c => Load(node, CommandSpace, c)).ToArray();
                        break;
                }
            }

            _lastMessage = answer;
            MessageReceivedEvent?.Invoke(this, EventArgs.Empty);

            if (_sniffing)
            {
                SniffingDataEvent?.Invoke(this, new SniffingDataEventArgs(message.Node?.Address?.Value.ToString(), message, answer));
            }
        }

        public void AbortCommunication(bool abort)
        {
            Aborted = abort;
        }

        public Commands GetCommands()
        {
            var commands = new Commands();
            foreach (var id in CommandIds)
            {
                commands.CommandsTable.Rows.Add(id);
            }

            return commands;
        }

        public List<string> GetDeviceAddresses()
        {
            return DeviceAddresses;
        }

        public string GetApplication()
        {
            return Application;
        }

        public string GetApplicationUniqueId()
        {
            return ApplicationUniqueId;
        }

        public string GetVersion()
        {
            return Version;
        }

        public byte? GetHardwareVersion()
        {
            return HardwareVersion;
        }

        /// <summary>
        /// Has no window to show: reports the settings as a log message
        /// </summary>
        public void ShowSettingsWindow()
        {
            Log($"Port {Settings?.Port}, baud rate {Settings?.BaudRate}");
        }

        /// <summary>
        /// Connects through the first interface, if one is detected
        /// </summary>
        public InterfaceConnectionStatus Connect()
        {
            Connected = IsUsbInterfaceDetected();
            var status = Connected ? InterfaceConnectionStatus.Connected : InterfaceConnectionStatus.NoInterfaceFound;
            ConnectionStatusChanged?.Invoke(this, new ConnectionEventArgs(status));
            Log($"Connect: {status}");
            return status;
        }

        /// <summary>
        /// Disconnects; answers whether the interface was connected
        /// </summary>
        public bool Disconnect()
        {
            var wasConnected = Connected;
            Connected = false;
            ConnectionStatusChanged?.Invoke(this, new ConnectionEventArgs(InterfaceConnectionStatus.Disconnected));
            Log("Disconnected");
            return wasConnected;
        }

        public ConnectionStatus GetConnectionStatus()
        {
            if (!Connected)
            {
                return new ConnectionStatus(InterfaceConnectionStatus.Disconnected, string.Empty, string.Empty);
            }

            return new ConnectionStatus(InterfaceConnectionStatus.Connected, Interfaces[0].Value, DeviceAddresses.FirstOrDefault() ?? string.Empty);
        }

        public bool IsUsbInterfaceDetected()
        {
            return Interfaces.Count > 0;
        }

        public bool FindSelectedPort(string port, string interfaceName)
        {
            return Interfaces.Contains(new KeyValuePair<string, string>(interfaceName, port));
        }

        public ItemValue[] GetConnectedPorts()
        {
            return Interfaces.Select(i => new ItemValue { Name = i.Value }).ToArray();
        }

        public ItemValue GetFirstConnectedInterface()
        {
            return IsUsbInterfaceDetected() ? new ItemValue { Name = Interfaces[0].Key } : null;
        }

        public ItemValue GetPortOfFirstConnectedInterface()
        {
            return IsUsbInterfaceDetected() ? new ItemValue { Name = Interfaces[0].Value } : null;
        }

        public void StartSniffer()
        {
            _sniffing = true;
        }

        public void StopSniffer()
        {
            _sniffing = false;
        }

        /// <summary>
        /// Holds no port or other resource to release
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Reports the progress of a long operation
        /// </summary>
        protected void ReportProgress(string text, bool result)
        {
            UpdateProgress?.Invoke(this, new StringEventArgs(text, result));
        }

        private void Store(int node, int space, int address, byte value)
        {
            _memory[Tuple.Create(node, space, address)] = value;
        }

        private byte Load(int node, int space, int address)
        {
            return _memory.TryGetValue(Tuple.Create(node, space, address), out var value) ? value : (byte)0;
        }

        private void Log(string message)
        {
            LogMessageEvent?.Invoke(this, new LogEventArgs(message));
        }
    }
}
