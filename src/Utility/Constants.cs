namespace Utility
{
    /// <summary>
    /// Named constant values
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Boolean values
        /// </summary>
        public static class Booleans
        {
            public const bool False = false;
        }
    }
}
