/*
 * Forwards initialization, abort and finalization requests to the communication handler that the
 * manager returns for a node type or comm type, but only when that handler implements
 * ICommInitialization; otherwise queries return false and start requests report a false status.
 * Completion is reported through events: the proxy subscribes to the handler's done event before
 * starting work, then unsubscribes when the handler raises it. It then re-raises its own event
 * with itself as sender. Finalization, and initialization for any comm type other than File, are
 * handed to Threading.ThreadedExecution.
 */
using System;
using System.Linq;
using CommLayerInterface;
using NetworkLayout;
using Utility;

namespace CommLayer.InterfaceProxy
{
  public class CommInitializationProxy
  {
    /// <summary>
    /// Every public method resolves a fresh handler through this manager rather than caching one.
    /// </summary>
    private readonly ICommunicationManager _commManager;

    public CommInitializationProxy(ICommunicationManager commManager)
    {
      _commManager = commManager;
    }

    /// <summary>
    /// Subscribers should attach before calling InitializeCommunication, because an unsupported
    /// handler raises this synchronously with a false status.
    /// </summary>
    public event System.EventHandler<StatusEventArgs> CommInitializationDone;
    public event System.EventHandler<StatusEventArgs> CommFinalizationDone;

    /// <summary>
    ///   Retrieves InitializationRequiresUserAction from the related interface.
    ///   If the interface does no support ICommInitialization returns false.
    /// </summary>
    public bool InitializationRequiresUserAction(NetworkNode node, out string header, out string text)
    {
      // Out parameters must be assigned on every path, including when the handler lacks
      // initialization support.
      header = string.Empty;
      text = string.Empty;

      var commInitClass = _commManager.GetCommunicationHandler(node.Type) as ICommInitialization;

      if (commInitClass != null)
        return commInitClass.InitializationRequiresUserAction(node, out header, out text);

      return false;
    }

    public bool InitializationRequired(NetworkNode node)
    {
      var commInitClass = _commManager.GetCommunicationHandler(node.Type) as ICommInitialization;
      if (commInitClass != null)
        return commInitClass.InitializationRequired(node);
      return false;
    }

    public void InitializeCommunication(NetworkNode node,
      ReadWriteStatus status, bool setFactoryMode = true)
    {
      var commInitClass = _commManager.GetCommunicationHandler(node.Type) as ICommInitialization;

      if (commInitClass != null)
      {
        // Subscribing before starting ensures a completion raised during the call is not missed.
        commInitClass.CommInitializationDone += CommInitializationInternalDone;

        //run the initialize proccess in a thread, as it is called from the comport
        // and causes sometimes a huge delay.
        if (_commManager.CurrentCommType == CommType.File)
          commInitClass.InitializeCommunication(node, status, setFactoryMode);
        else
          Threading.ThreadedExecution(() =>
          {
            commInitClass.InitializeCommunication(node, status, setFactoryMode);
          },
          "InitializeComm");
      }
      else
        // Fire Event
        CommInitializationInternalDone(new StatusEventArgs(false));
    }

    /// <summary>
    ///   This method should abort the initialization which is in progress for the supplied CommType.
    /// </summary>
    public void AbortInitialization(CommType commType)
    {
      var commInitClass = _commManager.GetCommunicationHandler(commType) as ICommInitialization;
      if (commInitClass != null)
        commInitClass.AbortInitialization();
    }

    public bool AbortInitializationSupported(NetworkNode node)
    {
      var commInitClass = _commManager.GetCommunicationHandler(node.Type) as ICommInitialization;
      if (commInitClass != null)
        return commInitClass.AbortInitializationSupported;
      return false;
    }

    public void FinalizeCommunication(NetworkNode node)
    {
      var commInitClass = _commManager.GetCommunicationHandler(node.Type) as ICommInitialization;
      if (commInitClass != null)
      {
        // Same subscribe-before-start order as initialization.
        commInitClass.CommFinalizationDone += CommFinalizationInternalDone;

        //run the finalize proccess in a thread, as it is called from the comport
        // and causes sometimes a huge delay.
        Threading.ThreadedExecution(() => { commInitClass.FinalizeCommunication(node); },
          "FinalizeComm");
      }
      else
        // Fire Event
        CommFinalizationInternalDone(new StatusEventArgs(false));
    }

    private void CommInitializationInternalDone(object sender, StatusEventArgs e)
    {
      // Unsubscribing on completion stops repeated calls from stacking subscriptions, which would
      // raise the proxy event several times per completion.
      var commInitClass = sender as ICommInitialization;
      if (commInitClass != null)
        commInitClass.CommInitializationDone -= CommInitializationInternalDone;

      CommInitializationInternalDone(e);
    }

    private void CommFinalizationInternalDone(object sender, StatusEventArgs e)
    {
      var commInitClass = sender as ICommInitialization;
      if (commInitClass != null)
        commInitClass.CommFinalizationDone -= CommFinalizationInternalDone;

      CommFinalizationInternalDone(e);
    }

    private void CommInitializationInternalDone(StatusEventArgs result)
    {
      // Copying the delegate first avoids a race if the last subscriber detaches between the check
      // and the call, since completions can arrive from worker threads.
      var handler = CommInitializationDone;
      if (handler == null)
        return;

      handler(this, result);
    }

    private void CommFinalizationInternalDone(StatusEventArgs result)
    {
      var handler = CommFinalizationDone;
      if (handler == null)
        return;

      handler(this, result);
    }
  }
}
