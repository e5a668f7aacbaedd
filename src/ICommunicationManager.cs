/*
 * Declares the contract for choosing a communication type, getting its layer, handler, commands
 * and network layout, and sending data-container and command reads and writes to network nodes.
 * Each read or write comes as a pair of overloads, one of which adds a DateTime sendTime, and each
 * takes optional change and transaction-id callbacks.
 */
using System;
using System.Collections.Generic;

using CommLayerInterface;

using NetworkLayout;
using Utility;

namespace CommLayer
{
    public interface ICommunicationManager
    {
        /// <summary>
        /// Uses plain EventHandler, so subscribers get only sender and EventArgs, not the new type.
        /// </summary>
        event EventHandler CommunicationTypeChanged;

        DataCollector Collector { get; }
        CommType CurrentCommType { get; }

        ICommunicationLayer GetCurrentCommunicationLayer { get; }

        ICommunicationLayer SwitchToProtocol(CommType protocolType);

        ICommHandler GetCommunicationHandler(CommType type);

        /// <summary>
        /// Overload keyed by ProtocolType rather than CommType.
        /// </summary>
        ICommHandler GetCommunicationHandler(ProtocolType type);

        /// <summary>
        /// customRootAddress defaults to null when omitted.
        /// </summary>
        void InitProtocol(CommType protocolType, ICommHandler handler, byte? customRootAddress = null);

        void StopServices();

        Commands GetCommands(CommType type);

        void AbortCommunication(bool abort);


        /// <summary>
        /// Fully qualified because the bare name NetworkLayout resolves to the namespace here, not
        /// the type.
        /// </summary>
        NetworkLayout.NetworkLayout GetNetworkLayout(CommType type);

        /// <summary>
        /// numberOffBytes is a byte, so one read requests at most 255 bytes.
        /// </summary>
        void DataContainerRead(NetworkNode node, UInt16 dc, byte addr, byte numberOffBytes, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        void DataContainerRead(NetworkNode node, UInt16 dc, byte addr, byte numberOffBytes, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        void DataContainerWrite(NetworkNode node, UInt16 dc, byte addr, byte[] data, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        void DataContainerWrite(NetworkNode node, UInt16 dc, byte addr, byte[] data, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        void CmdRead(NetworkNode node, int[] cmdId, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        void CmdRead(NetworkNode node, int[] cmdId, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        void CmdWrite(NetworkNode node, int[] cmdId, byte[] data, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        void CmdWrite(NetworkNode node, int[] cmdId, byte[] data, DateTime sendTime, DataCollector.DataChangedHandler dataChangedHandler = null, TransactionIdCallback transactionIdHandler = null);
        List<CommType> GetConnectedInterfaces();

        /// <summary>
        /// Takes and returns the same tuple shape: a CommType and two strings.
        /// </summary>
        Tuple<CommType, string, string> GetConnectionSettings(Tuple<CommType, string, string> settingsFileInfo);
    }

    public delegate void TransactionIdCallback(Int32 transactionId);
    
}
