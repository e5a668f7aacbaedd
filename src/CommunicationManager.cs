/*
 * Keeps one lazily created manager that owns a table of communication layers keyed by CommType, a
 * network layout for each of them, and a DataCollector that receives every answer. InitProtocol
 * must register a type before that type can be switched to, asked for a handler or used to send,
 * and StopServices empties both tables again. Each read, write or command call takes a fresh
 * transaction id, registers the caller's handlers with the collector, builds a
 * CommunicationMessage and routes it by the node's protocol type to the matching layer. Messages
 * raised by the layers come back through OnMessageReceived into the same collector.
 * GetConnectionSettings chooses an interface type, interface and port, preferring a saved choice
 * and falling back to a single detected device.
 */
using System;
using System.Collections.Generic;
using NetworkLayout;
using CommLayerInterface;
using System.Linq;
using Utility;

namespace CommLayer
{
    /// <summary>
    /// Communication manager class
    /// </summary>
    public class CommunicationManager : ICommunicationManager
    {
        #region Fields
        /// <summary>
        /// Communication manager instance
        /// </summary>
        static private CommunicationManager _communicationManager;

        /// <summary>
        /// Protocols dictionary
        /// </summary>
        readonly private Dictionary<CommType, ICommunicationLayer> _protocols;

        /// <summary>
        /// Dictionary with network layouts for built in communication layers protocols
        /// </summary>
        readonly private Dictionary<CommType, NetworkLayout.NetworkLayout> _networkLayout;

        /// <summary>
        /// Device-data packages elaborator
        /// </summary>
        readonly private DataCollector _dataCollector;

        /// <summary>
        /// Transaction id
        /// </summary>
        private int _transactionId;

        /// <summary>
        /// Reference to current communication layer
        /// </summary>
        private ICommunicationLayer _currentCommunicationLayer;
        #endregion

        /// <summary>
        /// Communication manager constructor
        /// </summary>
        private CommunicationManager()
        {
            // The constructor is private, so only the Instance getter creates the object, and both
            // tables stay empty until InitProtocol fills them.
            _protocols      = new Dictionary<CommType, ICommunicationLayer>();
            _networkLayout  = new Dictionary<CommType, NetworkLayout.NetworkLayout>();
            _dataCollector  = new DataCollector();
            // The counter starts at 0, so the first id handed out by the TransactionId getter is
            // 1.
            _transactionId  = 0;            
        }    

        /// <summary>
        ///  Event occurs every time we change the communication type
        /// </summary>
        public event EventHandler CommunicationTypeChanged;

        #region Properties
        /// <summary>
        /// Gets communication managers instance object
        /// </summary>
        static public ICommunicationManager Instance
        {
            get
            {
                // The manager is built on first access. ResetInstance sets the field back to null,
                // so the next access builds a fresh manager with empty tables.
                if (_communicationManager == null)
                {
                    _communicationManager = new CommunicationManager();
                }

                return _communicationManager;
            }
        }
        
        /// <summary>
        /// Gets data collector of commuincation manager
        /// </summary>
        public DataCollector Collector 
        { 
            get
            {
                return _dataCollector;
            }
        }

        /// <summary>
        /// Gets type of communication layer - tcp or dali protocol
        /// </summary>
        public CommType CurrentCommType
        {
            get
            {
                // SwitchToProtocol must have set a current layer first; until then the field is
                // null and this access throws a NullReferenceException.
                return _currentCommunicationLayer.ProtocolType;
            }
        }

        /// <summary>
        /// Gets current communication layer
        /// </summary>
        public ICommunicationLayer GetCurrentCommunicationLayer
        {
            get
            {
                return _currentCommunicationLayer;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets all connected interfaces 
        /// </summary>
        /// <returns></returns>
        public List<CommType> GetConnectedInterfaces()
        {
            List<CommType> connectedInterfaces = new List<CommType>();

            foreach (KeyValuePair<CommType, ICommunicationLayer> protocol in _protocols)
            {
                // Only entries whose layer is the concrete CommunicationLayer are checked, so any
                // other ICommunicationLayer implementation is never reported as connected.
                CommunicationLayer layer = protocol.Value as CommunicationLayer;

                if (layer == null)
                {
                    continue;
                }

                ICommHandler communicationHandler = layer.GetCommunicationHandler();

                // A type counts as connected only when its handler reports a detected USB
                // interface, and the list keeps the dictionary's enumeration order.
                if (!communicationHandler.IsUsbInterfaceDetected())
                {
                    continue;
                }

                connectedInterfaces.Add(protocol.Key);
            }

            return connectedInterfaces;
        }

        /// <summary>
        /// Switch communication layer between protocols (usb or lan)
        /// </summary>
        public ICommunicationLayer SwitchToProtocol(CommType protocolType)
        {
            // Throws for any type that InitProtocol has not registered yet.
            if (!_protocols.ContainsKey(protocolType))
            {
                throw new ArgumentOutOfRangeException(nameof(protocolType), string.Format(Strings.CommunicationLayersNotInitialized, protocolType));
            }

            // The event is raised only on a real change; asking for the layer that is already
            // current returns it without notifying listeners.
            if (_currentCommunicationLayer != _protocols[protocolType])
            {
                _currentCommunicationLayer = _protocols[protocolType];
                IssueCommunicationTypeChanged();
            }

            return _currentCommunicationLayer;
        }

        /// <summary>
        /// Gets communication handler form interface provider
        /// </summary>
        public ICommHandler GetCommunicationHandler(CommType type)
        {
            if (!_protocols.ContainsKey(type))
            {
                throw new ArgumentOutOfRangeException(String.Format(Strings.CommunicationLayersNotInitialized, type));
            }

            ICommunicationLayer layer = _protocols[type];

            return layer.GetCommunicationHandler();
        }

        /// <summary>
        /// Gets communication handler of the communication type of a protocol
        /// </summary>
        public ICommHandler GetCommunicationHandler(ProtocolType type)
        {
            // The protocol type is converted with ToCommType and passed to the overload above, so
            // an unregistered type throws the same way.
            return GetCommunicationHandler(type.ToCommType());
        }

        /// <summary>
        /// Gets connection settings
        /// </summary>
        public Tuple<CommType, string, string> GetConnectionSettings(Tuple<CommType, string, string> settingsFileInfo)
        {
            // Returns the tuple (interface type, interface name, port). A saved choice is kept
            // when its type is connected and its port is confirmed; otherwise a sole connected
            // device may be picked instead.
            List<CommType> connectedInterfaces = GetConnectedInterfaces();
            
            string selectedInterface    = string.Empty;
            string selectedPort         = string.Empty;
            // LAN is the result type when no settings are given and no device can be picked.
            CommType selectedInterfaceType      = CommType.CommTypeLan;

            string requestedInterface   = string.Empty;
            string requestedPort        = string.Empty;
            // With null settings the requested type stays default(CommType), and that default
            // value still goes through the Contains check below.
            CommType requestedInterfaceType     = default(CommType);
                        
            if (settingsFileInfo != null)
            {
                requestedInterfaceType      = settingsFileInfo.Item1;
                requestedInterface          = settingsFileInfo.Item2;
                requestedPort               = settingsFileInfo.Item3;
                selectedInterfaceType       = requestedInterfaceType;
            }
            
            if (connectedInterfaces.Contains(requestedInterfaceType))
            {
                ICommHandler communicationHandler = GetCommunicationHandler(requestedInterfaceType);
                selectedInterfaceType = requestedInterfaceType;
 
                // The saved interface and port are kept only if the handler confirms them. If not,
                // a pick is made only when exactly one port is connected; otherwise both names
                // stay empty while the type stays the requested one.
                if (communicationHandler.FindSelectedPort(requestedPort, requestedInterface))
                {
                    selectedInterface   = requestedInterface;
                    selectedPort        = requestedPort;
                }
                else if (communicationHandler.GetConnectedPorts().Length == 1)
                {
                    SelectFirstConnectedInterface(out selectedInterface, communicationHandler, ref selectedPort);
                }
            }

            // Returns here when a name was chosen above, or when zero or several types are
            // connected, because then there is no single device to fall back to. Example: the
            // settings name a type that is not connected and exactly one other type is connected,
            // so both names are empty and the count is 1, and the code goes on below.
            if (!string.IsNullOrEmpty(selectedPort) || 
                    !string.IsNullOrEmpty(selectedInterface) || 
                        (connectedInterfaces.Count != 1))
            {
                return new Tuple<CommType, string, string>(selectedInterfaceType, selectedInterface, selectedPort);
            }

            // Exactly one type is connected and nothing has been picked, so that type replaces the
            // requested or default one even if no port can be resolved below.
            selectedInterfaceType                           = connectedInterfaces[0];

            ICommHandler newCommunicationHandler            = GetCommunicationHandler(selectedInterfaceType);
            
            // Interface and port are filled only when this handler has exactly one connected port;
            // with several ports both names stay empty.
            if (newCommunicationHandler.GetConnectedPorts().Length == 1)
            {
                SelectFirstConnectedInterface(out selectedInterface, newCommunicationHandler, ref selectedPort);
            }

            return new Tuple<CommType, string, string>(selectedInterfaceType, selectedInterface, selectedPort);
        }

        /// <summary>
        /// Initializes protocol specific communication layer
        /// </summary>
        public void InitProtocol(CommType protocolType, ICommHandler handler, byte? customRootAddress = null)
        {
            // A second call for a registered type is ignored, so its handler and root address can
            // only be replaced after StopServices.
            if(!_protocols.ContainsKey(protocolType))
            {
                ICommunicationLayer communicationLayer = new CommunicationLayer();
                communicationLayer.SetProtocol(protocolType, handler);
                _protocols.Add(protocolType, communicationLayer);
                // Each type gets its own layout, built with the same optional root address the
                // caller passed.
                _networkLayout.Add(protocolType, InitNetworkLayout(protocolType, customRootAddress));
                // This subscription sends every message the layer raises to the data collector;
                // StopServices removes it again.
                communicationLayer.MessageReceived += OnMessageReceived;
            }
        }

        /// <summary>
        /// Stop services of communication manager
        /// </summary>
        public void StopServices()
        {
            // Each layer is stopped, then disconnected, then unsubscribed before the table is
            // cleared, and afterwards every type has to go through InitProtocol again. The
            // reference to the current layer is left as it was.
            lock(_protocols)
            {
                foreach (KeyValuePair<CommType, ICommunicationLayer>protocol in _protocols)
                {
                    protocol.Value.Stop();
                    protocol.Value.Disconnect();
                    protocol.Value.MessageReceived -= OnMessageReceived;
                }

                _protocols.Clear();
            }

            _networkLayout.Clear();
        }

        /// <summary>
        /// Gets network layout of communication type
        /// </summary>
        public NetworkLayout.NetworkLayout GetNetworkLayout(CommType type)
        {
            // Returns null for a type that was never initialised, while GetCommunicationHandler
            // throws in the same case.
            if(_networkLayout.ContainsKey(type))
            {
                return _networkLayout[type];
            }

            return null;
        }

        /// <summary>
        /// Read command for sequential DCs
        /// </summary>
        public void DataContainerRead(NetworkNode node, UInt16 dc, byte addr, byte numberOffBytes, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            // The overloads without a send time schedule the message for DateTime.Now.
            DataContainerRead(node, dc, addr, numberOffBytes, DateTime.Now, dataChangedHandler, transactionIdHandler);
        }
        
        /// <summary>
        /// Read command for sequential DCs
        /// </summary>
        public void DataContainerRead(NetworkNode node, UInt16 dc, byte addr, byte numberOffBytes, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            // Each read of the TransactionId getter advances the counter, so the id is read once
            // and the same value is used for the handlers and for the message.
            int transactionId = TransactionId;

            // Handlers are registered before SendCommand. When no layer exists for the node,
            // SendCommand hands an InvalidState answer to the collector within this same call.
            RegisterTransactionHandlers(transactionId, dataChangedHandler, transactionIdHandler);

            CommunicationMessage message = new CommunicationMessage
            {
                Type            = MessageType.Read,
                Node            = node,
                DC              = dc,
                Addr            = addr,
                NrOfBytes       = numberOffBytes,
                ScheduleTime    = sendTime,
                TransactionId   = transactionId
            };

            SendCommand(node, message);
        }

        /// <summary>
        /// Write command for sequential DCs
        /// </summary>
        public void DataContainerWrite(NetworkNode node, UInt16 dc, byte addr, byte[] data, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            DataContainerWrite(node, dc, addr, data, DateTime.Now, dataChangedHandler, transactionIdHandler);
        }

        /// <summary>
        /// Write command for sequential DCs
        /// </summary>
        public void DataContainerWrite(NetworkNode node, UInt16 dc, byte addr, byte[] data, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            // A fresh id is taken here too, so every write has its own transaction even for the
            // same container and address.
            int transactionId = TransactionId;

            RegisterTransactionHandlers(transactionId, dataChangedHandler, transactionIdHandler);

            CommunicationMessage message = new CommunicationMessage
            {
                Type            = MessageType.Write,
                Node            = node,
                DC              = dc,
                Addr            = addr,
                Data            = data,
                ScheduleTime    = sendTime,
                TransactionId   = transactionId
            };

            SendCommand(node, message);
        }

        /// <summary>
        /// Read command for invidual address DCs
        /// </summary>
        public void CmdRead(NetworkNode node, int[] cmdId, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            CmdRead(node, cmdId, DateTime.Now, dataChangedHandler, transactionIdHandler);
        }

        /// <summary>
        /// Read command for invidual address DCs
        /// </summary>
        public void CmdRead(NetworkNode node, int[] cmdId, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            int transactionId = TransactionId;

            RegisterTransactionHandlers(transactionId, dataChangedHandler, transactionIdHandler);

            // Command messages carry the command ids in Cmd rather than a container, an address
            // and a byte count.
            CommunicationMessage message = new CommunicationMessage
            {
                Type            = MessageType.Command,
                Cmd             = cmdId,
                Node            = node,
                ScheduleTime    = sendTime,
                TransactionId   = transactionId
            };

            SendCommand(node, message);
        }

        /// <summary>
        /// Write command for invidual address DCs
        /// </summary>
        public void CmdWrite(NetworkNode node, int[] cmdId, byte[] data, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            CmdWrite(node, cmdId, data, DateTime.Now, dataChangedHandler, transactionIdHandler);
        }

        /// <summary>
        /// Write command for invidual address DCs
        /// </summary>
        public void CmdWrite(NetworkNode node, int[] cmdId, byte[] data, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            int transactionId = TransactionId;

            RegisterTransactionHandlers(transactionId, dataChangedHandler, transactionIdHandler);

            // Writes to individual addresses go out as MessageType.Set with the data attached.
            CommunicationMessage message = new CommunicationMessage
            {
                Type            = MessageType.Set,
                Cmd             = cmdId,
                Node            = node,
                Data            = data,
                ScheduleTime    = sendTime,
                TransactionId   = transactionId
            };

            SendCommand(node, message);
        }

        /// <summary>
        /// Get selected protocol communication layer commands 
        /// </summary>
        public Commands GetCommands(CommType type)
        {
            // A type that was never registered gets an empty Commands object rather than null or
            // an exception.
            if(_protocols.ContainsKey(type))
            {
                return _protocols[type].GetCommands();
            }

            return new Commands();
        }

        /// <summary>
        /// Resets communication manager instance
        /// </summary>
        internal static void ResetInstance()
        {
            // The old instance's layers are not stopped here and stay subscribed; StopServices has
            // to be called on it first if they should end.
            _communicationManager = null;
        }

        /// <summary>
        /// Registers transaction handlers
        /// </summary>
        private void RegisterTransactionHandlers(Int32 transactionId, DataCollector.DataChangedHandler dataChangedHandler, TransactionIdCallback transactionIdHandler)
        {
            // Null handlers are skipped. Without a data handler no response callback is
            // registered, and a given id callback receives the id right away, before the message
            // is sent.
            if (dataChangedHandler != null)
            {
                Collector.NotifyOnResponse(transactionId, dataChangedHandler);
            }

            if (transactionIdHandler != null)
            {
                transactionIdHandler(transactionId);
            }
        }

        /// <summary>
        /// Gets next transaction id
        /// </summary>
        private int TransactionId
        {
            get
            {
                // The counter wraps before it can overflow: at int.MaxValue it is set to 1 and
                // then incremented. Ids therefore run 1, 2, ... int.MaxValue and then restart at
                // 2, so 0 is never issued and 1 is issued only once.
                if (_transactionId == int.MaxValue)
                {
                    _transactionId = 1;
                }

                _transactionId += 1;

                return _transactionId;
            }
        }

        /// <summary>
        /// Initialization of network layout
        /// </summary>
        private NetworkLayout.NetworkLayout InitNetworkLayout(CommType type, byte? customRootAddress = null)
        {
            // The layout's protocol comes from Common.GetProtocolType for the same CommType.
            NetworkLayout.NetworkLayout layout = new NetworkLayout.NetworkLayout(Common.GetProtocolType(type));

            switch (type)
            {
                case CommType.CommTypeDmx:

                    // The DMX root gets the broadcast address.
                    layout.Root.Address = NetworkLayout.DMXAddress.BroadCastAddress;

                    break;

                case CommType.CommTypeLan:

                    // The LAN root uses the caller's address when one is given and 167 otherwise;
                    // the custom address has no effect on any other type.
                    layout.Root.Address = customRootAddress == null ? new NetworkLayout.DaliAddress(167) : new NetworkLayout.DaliAddress(customRootAddress.Value);

                    break;

                case CommType.CommTypeDali:

                    // The Dali root is marked as not supporting memory banks, while types not
                    // listed here, such as Mock and Ftdi, keep the layout defaults.
                    layout.Root.SupportsMemoryBanks = false;

                    break;
            }

            return layout;
        }

        /// <summary>
        /// Message processing
        /// </summary>
        private void SendCommand(NetworkNode node, CommunicationMessage message)
        {
            // The target layer is chosen by the node's own protocol type, not by the current layer
            // set through SwitchToProtocol.
            ProtocolType nodeProtocolType = node.Type;

            CommType commType;

            switch (nodeProtocolType)
            {
                case ProtocolType.TCP:

                    commType = CommType.CommTypeLan;

                    break;

                case ProtocolType.Dali:

                    commType = CommType.CommTypeDali;

                    break;

                case ProtocolType.Mock:

                    commType = CommType.CommTypeMock;

                    break;

                case ProtocolType.DMX:

                    commType = CommType.CommTypeDmx;

                    break;

                case ProtocolType.Ftdi:

                    commType = CommType.CommTypeFtdi;

                    break;

                default:

                    // Any other protocol type throws before anything is sent, and the handlers
                    // already registered for this transaction stay registered.
                    throw new ArgumentException(Strings.UnknownProtocol);
            }

            if (_protocols.ContainsKey(commType))
            {
                _protocols[commType].SendMessage(message);
            }
            else
            {
                // With no initialised layer for the node, the message is answered locally. It gets
                // Result.InvalidState and a one-byte zero Data array and goes straight to the
                // collector, the same entry point that real responses use.
                message.Result = Result.InvalidState;
                message.Data = new byte[1];
                _dataCollector.MessageReceived(message);
            }
        }

        /// <summary>
        /// Forwards received message to data collector
        /// </summary>
        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Every registered layer shares this one handler, so answers from all protocols end up
            // in the single collector.
            _dataCollector.MessageReceived(e.Message);
        }

        /// <summary>
        /// Communication type changed
        /// </summary>
        private void IssueCommunicationTypeChanged()
        {
            // The delegate is copied to a local, so a handler that unsubscribes between the null
            // check and the call cannot lead to a call on null.
            EventHandler handler = CommunicationTypeChanged;

            if (handler == null)
            {
                return;
            }

            handler(this, new EventArgs());
        }

        /// <summary>
        /// Selects enabled device from list - as communication interface they are similary looks
        /// </summary>
        private void SelectFirstConnectedInterface(out string selectedInterface, ICommHandler communicationHandler, ref string selectedPort)
        {
            // A null result sets the interface to an empty string and leaves selectedPort
            // unchanged.
            ItemValue connectedInterface = communicationHandler.GetFirstConnectedInterface();

            if (connectedInterface != null)
            {
                selectedInterface   = connectedInterface.Name;
                // When the interface name equals Strings.EmptyValue the port is set to null.
                // Otherwise the port is the name of the handler's first connected port, or null if
                // there is none.
                selectedPort        = selectedInterface.Equals(Strings.EmptyValue) ? null : communicationHandler.GetPortOfFirstConnectedInterface()?.Name;
            }
            else
            {
                selectedInterface = string.Empty;
            }
        }

        /// <summary>
        /// Abort communication between device and host machine
        /// </summary>
        public void AbortCommunication(bool abort)
        {
            // This relies on CurrentCommType, so SwitchToProtocol must have run first. If
            // StopServices has since removed the current type, nothing is aborted.
            if (_protocols.ContainsKey(CurrentCommType))
            {
                _protocols[CurrentCommType].AbortCommunication(abort);
            }
        }
        #endregion
    }
}
