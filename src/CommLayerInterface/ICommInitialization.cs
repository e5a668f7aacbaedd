/*
 * Contract for setting up and tearing down communication per node. A caller can check whether a
 * node needs initialisation or user action, then start it for read or write access and later
 * finalise it. Each of the two phases reports its success through its own event.
 */
using System;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler whose communication is initialised and finalised per node
    /// </summary>
    public interface ICommInitialization
    {
        event EventHandler<StatusEventArgs> CommInitializationDone;
        event EventHandler<StatusEventArgs> CommFinalizationDone;

        bool AbortInitializationSupported { get; }

        bool InitializationRequiresUserAction(NetworkNode node, out string header, out string text);
        bool InitializationRequired(NetworkNode node);
        void InitializeCommunication(NetworkNode node, ReadWriteStatus status, bool setFactoryMode);
        void AbortInitialization();
        void FinalizeCommunication(NetworkNode node);
    }
}
