namespace AlroRo.DeviceSDK
{
    /// <summary>
    /// Broker address, port, account and cloud domain handed to IDeviceHandle.SetDeviceConfig.
    /// The port is kept as text; each handle converts it.
    /// </summary>
    public class MqttConfigDada
    {
        public string cameraMqtt { get; set; }
        public string cameraMqttPort { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public string cloudDomain { get; set; }
    }
}
