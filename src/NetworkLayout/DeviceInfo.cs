namespace NetworkLayout
{
    /// <summary>
    /// Type of a device in a network
    /// </summary>
    public enum DeviceInfo
    {
        Null,
        Ballast,
        LedDriver,
        Sensor
    }
}
