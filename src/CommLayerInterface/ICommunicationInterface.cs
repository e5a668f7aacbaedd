namespace CommLayerInterface
{
    /// <summary>
    /// Communication handler whose interface device has a power supply for its bus
    /// </summary>
    public interface ICommunicationInterface
    {
        void SwitchPowerSupply(bool on);
    }
}
