namespace NetworkLayout
{
    /// <summary>
    /// Type of a device in a network
    /// </summary>
    public enum DeviceInfo
    {
        Null,
        LedDriver,
        Sensor
    }
}
