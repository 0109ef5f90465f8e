namespace AlroRo.DeviceSDK.ZSDevice
{
    /// <summary>
    /// The camera's reply to get_device_info; only body.ext_info is read.
    /// </summary>
    public class VzDeviceInfo
    {
        public VzDeviceInfoBody body { get; set; }
    }

    public class VzDeviceInfoBody
    {
        public VzDeviceExtInfo ext_info { get; set; }
    }

    public class VzDeviceExtInfo
    {
        public string product_ver { get; set; }
        public string product_type { get; set; }
    }
}
