using System;
using Utility.EventArgs;

namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler that can update the firmware of its device
    /// </summary>
    public interface IFirmwareUpdate
    {
        event EventHandler<FirmwareUpdateProgressEventArgs> FirmwareUpdateProgress;
        event EventHandler<ResultEventArgs> FirmwareUpdated;

        void UpdateFirmware(string updateFile);
        bool FirmwareUpdateRequired();
        bool FallbackInstalled(string fallbackDirectory);
        bool InstallFallbackFlag(string fallbackFlagDirectory);
    }
}
