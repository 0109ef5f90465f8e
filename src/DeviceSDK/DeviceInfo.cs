/*
 * Data holder for one discovered device: address, port, serial number, type string and version.
 */
namespace AlroRo.DeviceSDK
{
    public class DeviceInfo
    {
        public string ip { get; set; }
        public int port { get; set; }
        public string serialNo { get; set; }
        public string type { get; set; }
        public string version { get; set; }
    }
}
