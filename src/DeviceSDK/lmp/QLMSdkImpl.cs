/*
 * Handler for DeviceTypeEnum.QLM: InitSdk, FindDevice, SetDeviceConfig and StopFind all return
 * false without touching a device, Dispose does nothing, and GetDeviceTypeEnum reports the type.
 */
namespace AlroRo.DeviceSDK.lmp
{
    /// <summary>
    /// 千里马
    /// </summary>
    internal class QLMSdkImpl : IDeviceHandle
    {
        public void Dispose()
        {
        }

        public bool FindDevice(addDeviceInfo func)
        {
            return false;
        }

        public DeviceTypeEnum GetDeviceTypeEnum()
        {
            return DeviceTypeEnum.QLM;
        }

        public bool InitSdk()
        {
            return false;
        }

        public bool SetDeviceConfig(DeviceInfo info, MqttConfigDada mqttConfig)
        {
            return false;
        }

        public bool StopFind()
        {
            return false;
        }
    }
}
