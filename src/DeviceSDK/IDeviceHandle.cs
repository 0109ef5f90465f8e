/*
 * Each device SDK class implements this contract: initialise the SDK, search with a callback that
 * receives each found DeviceInfo, stop searching, apply settings, report its type, and be
 * disposable.
 */
using System.ComponentModel;

namespace AlroRo.DeviceSDK
{
    /// <summary>
    /// 接口
    /// 所有新增设备SDK类都需要实现此接口
    /// </summary>
    public interface IDeviceHandle : System.IDisposable
    {
        bool InitSdk();
        //搜索设备
        bool FindDevice(addDeviceInfo func);
        //停止搜索设备
        bool StopFind();
        //设置设备参数
        bool SetDeviceConfig(DeviceInfo info, MqttConfigDada mqttConfigDada);

        DeviceTypeEnum GetDeviceTypeEnum();
    }

    //添加设备信息回调
    public delegate void addDeviceInfo(DeviceInfo device);

    /// <summary>
    /// 设备类型枚举
    /// <para> 每新增一种摄像机SDK类都需要添加一个类型枚举</para>
    /// </summary>
    public enum DeviceTypeEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(DeviceTypeEnum), which is 0, matches no member.
        /// </summary>
        [Description("臻识")]
        ZS = 1,
        [Description("华夏")]
        HX = 2,
        [Description("芊熠")]
        QY = 3,
        [Description("信路通")]
        XLT = 4,
        [Description("视捷")]
        SJ = 5,
        [Description("千里马")]
        QLM = 6

    }
}
