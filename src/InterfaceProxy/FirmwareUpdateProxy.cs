using CommLayerInterface;
using System;
using Utility.EventArgs;

namespace CommLayer.InterfaceProxy
{
    /// <summary>
    /// Proxy for the firmware update driver
    /// </summary>
    public class FirmwareUpdateProxy
    {
        /// <summary>
        /// The communication interface which this proxy is connected to
        /// </summary>
        private readonly IFirmwareUpdate _firmwareUpdate;

        /// <summary>
        /// Initialises this instance of the firmware update proxy
        /// </summary>
        /// <param name="commManager">The communication manager which is to be
        /// used to retrieve the communication handler</param>
        /// <param name="commType">The communication type which is to be used
        /// when retrieving the communication handler</param>
        public FirmwareUpdateProxy(ICommunicationManager commManager,
            CommType commType)
        {
            // Unlike the other proxies, the comm type is given explicitly rather than taken from
            // CurrentCommType.
            ICommHandler commHandler =
                commManager.GetCommunicationHandler(commType);

            _firmwareUpdate = commHandler as IFirmwareUpdate;
        }

        /// <summary>
        /// An event which is fired when a firmware update has progressed
        /// </summary>
        public event EventHandler<FirmwareUpdateProgressEventArgs>
             FirmwareUpdateProgress;

        /// <summary>
        /// An event which is fired when a firmware update is complete
        /// </summary>
        public event EventHandler<ResultEventArgs> FirmwareUpdated;

        /// <summary>
        /// Attempts to update the firmware
        /// </summary>
        /// <param name="updateFile">The file path from which the firmware
        /// update file should be read</param>
        public void UpdateFirmware(string updateFile)
        {
            // With no IFirmwareUpdate, nothing is raised, not even FirmwareUpdated with a false
            // result. A caller waiting only on that event receives no completion.
            if (_firmwareUpdate == null)
            {
                return;
            }

            // Both handlers are attached before the update starts, so progress and completion
            // raised during the call are relayed.
            _firmwareUpdate.FirmwareUpdateProgress +=
                UpdateFirmware_FirmwareUpdateProgress;
            _firmwareUpdate.FirmwareUpdated +=
                UpdateFirmware_FirmwareUpdated;

            // Called on the caller's thread without ThreadedExecution. Whether this blocks depends
            // on the driver.
            _firmwareUpdate.UpdateFirmware(updateFile);
        }

        /// <summary>
        /// Gets whether the device requires a firmware update before it can be
        /// used
        /// </summary>
        public bool FirmwareUpdateRequired()
        {
            // False both when no update is needed and when the handler does not support firmware
            // updates.
            if (_firmwareUpdate == null)
            {
                return false;
            }

            return _firmwareUpdate.FirmwareUpdateRequired();
        }

        /// <summary>
        /// Gets whether a specified fallback directory is installed
        /// </summary>
        /// <param name="fallbackDirectory">The fallback directory to check on
        /// the device</param>
        /// <returns>True if the device has a fallback matching the one supplied
        /// installed, otherwise false</returns>
        public bool FallbackInstalled(string fallbackDirectory)
        {
            // Short-circuits to false when the handler lacks IFirmwareUpdate, so the driver is
            // never called with a null target.
            return _firmwareUpdate != null &&
                _firmwareUpdate.FallbackInstalled(fallbackDirectory);
        }

        /// <summary>
        /// Installs a fallback flag on the device
        /// </summary>
        /// <param name="fallbackFlagDirectory">The directory of the fallback to
        /// be installed on the device</param>
        /// <returns>True if the fallback is installed, otherwise false</returns>
        public bool InstallFallbackFlag(string fallbackFlagDirectory)
        {
            return _firmwareUpdate != null &&
                _firmwareUpdate.InstallFallbackFlag(fallbackFlagDirectory);
        }

        /// <summary>
        /// Unsubscribes from the firmware update progress event and raises the
        /// public firmware updated event
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The event arguments which describe the result of
        /// the firmware update</param>
        private void UpdateFirmware_FirmwareUpdated(
            object sender,
            ResultEventArgs args)
        {
            // Detaching both handlers before relaying means a later UpdateFirmware call does not
            // forward progress or results twice.
            _firmwareUpdate.FirmwareUpdateProgress -=
                UpdateFirmware_FirmwareUpdateProgress;
            _firmwareUpdate.FirmwareUpdated -=
                UpdateFirmware_FirmwareUpdated;

            OnFirmwareUpdated(args.Result);
        }

        /// <summary>
        /// Relays progress of a firmware update to any subscribers
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The progress arguments</param>
        private void UpdateFirmware_FirmwareUpdateProgress(
            object sender,
            FirmwareUpdateProgressEventArgs args)
        {
            OnFirmwareUpdateProgress(args.Progress);
        }

        /// <summary>
        /// Raises the update firmware event using the specified result
        /// </summary>
        /// <param name="result">The result of updating the firmware</param>
        private void OnFirmwareUpdated(bool result)
        {
            if (FirmwareUpdated != null)
            {
                FirmwareUpdated(
                    this,
                    new ResultEventArgs(result));
            }
        }

        /// <summary>
        /// Raises the update firmware progress event using the specified
        /// progress amount
        /// </summary>
        /// <param name="progress">The progress of the firmware update</param>
        private void OnFirmwareUpdateProgress(int progress)
        {
            if (FirmwareUpdateProgress != null)
            {
                FirmwareUpdateProgress(
                    this,
                    new FirmwareUpdateProgressEventArgs(progress));
            }
        }
    }
}
