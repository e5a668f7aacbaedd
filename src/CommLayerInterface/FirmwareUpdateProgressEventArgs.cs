using System;

namespace CommLayerInterface
{
    /// <summary>
    /// Progress of a firmware update in percent
    /// </summary>
    public class FirmwareUpdateProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public FirmwareUpdateProgressEventArgs(int progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// Gets the progress in percent
        /// </summary>
        public int Progress { get; }
    }
}
