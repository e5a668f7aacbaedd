namespace CommLayer
{
    /// <summary>
    /// Bounds of the progress of a tracked run of messages
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Progress when tracking starts
        /// </summary>
        public const double ProgressStart = 0;

        /// <summary>
        /// Progress when every tracked message is answered
        /// </summary>
        public const double ProgressComplete = 1;

        /// <summary>
        /// Progress past which tracking stops
        /// </summary>
        public const double ProgressEnd = 0.99;
    }
}
