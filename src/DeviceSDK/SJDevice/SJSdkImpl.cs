/*
 * Handler for DeviceTypeEnum.SJ whose search, setup, configuration and stop calls all return false
 * without touching a device; Dispose does nothing.
 */
namespace AlroRo.DeviceSDK.SJDevice
{
    internal class SJSdkImpl : IDeviceHandle
    {
        public bool FindDevice(addDeviceInfo func)
        {
            return false;
        }

        public DeviceTypeEnum GetDeviceTypeEnum()
        {
            return DeviceTypeEnum.SJ;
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
        public void Dispose()
        {

        }
    }
}
