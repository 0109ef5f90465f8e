/*
 * Connects a second camera family through its library. InitSdk starts the library and Dispose
 * shuts it down, so Dispose must be the last call. FindDevice starts a callback-driven search in
 * which the library calls FNetFindDeviceCallback once per device. That callback builds the
 * DeviceInfo straight from the search record, without connecting. SetDeviceConfig opens one camera
 * on port 30000, runs three query, edit and write-back steps, and closes the camera in a finally
 * block.
 */
using System;
using System.Text;
namespace AlroRo.DeviceSDK.QYDevice
{
    /// <summary>
    /// 芊熠
    /// </summary>
    public class QYSdkImpl : IDeviceHandle
    {
        #region Variable define
        /// <summary>
        /// Set when Net_FindDevice returns 0; cleared by InitSdk, StopFind and Dispose.
        /// </summary>
        private bool m_bFindDev; // 是否已开始搜索设备
        public IntPtr hwndMain;
        #endregion

        /// <summary>
        /// Created on the first FindDevice and kept in a field, so the garbage collector cannot
        /// reclaim the delegate while the library may still call it.
        /// </summary>
        QYClientDK.FNetFindDeviceCallback find_DeviceCB = null;

        /// <summary>
        /// Assigned only together with the delegate, so a later FindDevice with a different
        /// callback still reports to the first one.
        /// </summary>
        private addDeviceInfo findFunc;
        public bool InitSdk()
        {
            //初始化环境
            QYClientDK.Net_Init();
            m_bFindDev = false; //搜索状态重置
            return true;
        }
        /// <summary>
        /// Registers the camera by address, then connects on the given port. Returns -1 when either
        /// step fails; a camera that does not connect is deleted again.
        /// </summary>
        private int OpenClient(string ip, UInt16 nPort, string userName = "admin", string pwd = "admin")
        {
            int handle = QYClientDK.Net_AddCamera(ip);
            if (handle != -1)
            {
                if (QYClientDK.Net_ConnCamera(handle, nPort, 10) == 0)
                {
                    return handle;
                }
                QYClientDK.Net_DelCamera(handle);
            }

            return -1;
        }
        /// <summary>
        /// Closing means deleting the camera entry that OpenClient added.
        /// </summary>
        private int CloseClient(int handle)
        {

            return QYClientDK.Net_DelCamera(handle);
        }

        /// <summary>
        /// 开始搜索设备
        /// </summary>
        /// <returns></returns>
        public bool FindDevice(addDeviceInfo func)
        {
            //已回调方式返回搜索结果
            if (find_DeviceCB == null)
            {
                findFunc = func;
                find_DeviceCB = new QYClientDK.FNetFindDeviceCallback(FNetFindDeviceCallback);   //为调用CallBack方式函数创建委托对象
            }
            //启动设备搜索
            int nRet = QYClientDK.Net_FindDevice(find_DeviceCB, IntPtr.Zero);
            // A non-zero result leaves the flag unchanged, so true can come from an earlier
            // successful search.
            if (nRet == 0)
            {
                m_bFindDev = true;
            }
            return m_bFindDev;
        }
        /// <summary>
        /// Called by the library once per device. The address integer is byte-reversed with
        /// Utils.Reverse_uint before IntToIp formats it. Serial and version are fixed byte arrays,
        /// decoded with the system default code page and stripped of trailing NULs. Returns 0 in
        /// every case, including skipped non-IPv4 devices.
        /// </summary>
        private int FNetFindDeviceCallback(ref QYClientDK.T_RcvMsg ptFindDevice, IntPtr obj)
        {
            DeviceInfo info = new DeviceInfo
            {
                ip = QYClientDK.IntToIp(Utils.Reverse_uint(ptFindDevice.tNetSetup.uiIPAddress)),
                port=30000,
                serialNo = Encoding.Default.GetString(ptFindDevice.ancSerialNum).TrimEnd('\0')
            };
            if (!Utils.IsIPv4(info.ip))
            {
                return 0;
            }
            info.type = "芊熠";
            info.version = Encoding.Default.GetString(ptFindDevice.ancAppVersion).TrimEnd('\0');
            if (findFunc != null)
            {
                findFunc(info);
            };
            return 0;
        }

        /// <summary>
        /// 停止搜索设备
        /// </summary>
        /// <returns></returns>
        public bool StopFind()
        {
            // No library call stops the search; only the flag is cleared.
            if (m_bFindDev)
            {
                m_bFindDev = false;
            }
            return true;
        }

        /// <summary>
        /// Writes platform, cloud-push and image-quality settings in that order. Each is a query,
        /// edit and write-back, so fields not set here keep the camera's values. Returns false when
        /// the connection or the platform write fails.
        /// </summary>
        public bool SetDeviceConfig(DeviceInfo info, MqttConfigDada mqttConfig)
        {
            int handle =OpenClient(info.ip, 30000);
            Console.WriteLine($"相机：{info.serialNo} 连接{(handle != -1 ? "成功" : "失败")}");

            if (handle == -1)
            {
                return false;
            }

            try
            {
                var mqtt = ConfigHelp.Mqtt;
                //获取mqtt配置
                var mqttCfg = new QYClientDK.T_DevPlatform();
                // The read result is only logged; the edits below are applied and written back
                // even if the read failed.
                int success = QYClientDK.Net_QueryDevPlatform(handle, ref mqttCfg);


                Console.WriteLine($"相机：{info.serialNo} 获取mqtt参数{(success == 1 ? "成功" : "失败")}");

                mqttCfg.ucEnable = 1;
                mqttCfg.ucWorkMode = 5;
                mqttCfg.ucCamidType = 1;
                mqttCfg.ucIoEnable = 1;
                mqttCfg.ucIoType1 = 1;
                mqttCfg.ucIoType2 = 2;
                mqttCfg.park_id = Utils.TruncateString("landeza", 64);
                mqttCfg.product_key = Utils.TruncateString("device", 21);
                mqttCfg.product_secret = Utils.TruncateString("", 65);
                // The serial serves as both device name and client id.
                mqttCfg.device_name = Utils.TruncateString(info.serialNo, 33);
                mqttCfg.device_secret = Utils.TruncateString("", 65);
                mqttCfg.client_id = Utils.TruncateString(info.serialNo, 128);
                mqttCfg.host = Utils.TruncateString(mqttConfig.cameraMqtt, 128);
                // Throws for a non-numeric port or one above 65535; the camera is still closed below.
                mqttCfg.port = Convert.ToUInt16(mqttConfig.cameraMqttPort);
                mqttCfg.username = Utils.TruncateString(mqttConfig.userName, 32);
                mqttCfg.password = Utils.TruncateString(mqttConfig.password,32);
                mqttCfg.subtopic = Utils.TruncateString("command", 128);
                mqttCfg.pubtopic = Utils.TruncateString("qianyi", 128);
                mqttCfg.ucHeartEnable = 1;
                // The cast keeps only the low 16 bits, so an interval of 65536 becomes 0.
                mqttCfg.uiHeartTime = (UInt16)mqtt.HeartInterval;
                // isEditWhite follows the CheckOffline setting.
                mqttCfg.isEditWhite = (Byte)(mqtt.CheckOffline? 1 : 0);
                mqttCfg.isAloneUpImage = 0;
                mqttCfg.upImagePort = 8001;


                //设置Mqtt配置
                 success = QYClientDK.Net_DevPlatform(handle, ref mqttCfg);
                Console.WriteLine($"相机：{info.serialNo} 设置mqtt参数{(success == 0 ? "成功" : "失败")}");
                // Only this write can stop the method early. The storage and image steps are just
                // logged or ignored, and the method returns true once it gets past here.
                if (success != 0)
                {
                    return false;
                }

                var oss = ConfigHelp.Oss;

                //获取oss配置
                var pushCloudParam = new QYClientDK.T_PushCloudParam();
                 success = QYClientDK.Net_QueryPushCloudParam(handle, ref pushCloudParam);
                Console.WriteLine($"相机：{info.serialNo} 获取oss参数{(success == 0 ? "成功" : "失败")}");
                // Only the full-image and plate-image flags come from configuration; the storage
                // text fields are emptied and the reserved area is replaced with 480 zero bytes.
                pushCloudParam.pushtype = 0;
                pushCloudParam.protype = 0;
                pushCloudParam.fullpush = (byte)(oss.BigPicEnable? 1 : 0);
                pushCloudParam.platepush = (byte)(oss.SmallPicEnable ? 1 : 0);
                pushCloudParam.bucketdomain = "";
                pushCloudParam.accesskeyid = "";
                pushCloudParam.accesskeysecret = "";
                pushCloudParam.QiNiuYunBucket = "";
                pushCloudParam.uaReserved = new byte[480];
                success = QYClientDK.Net_PushCloudParam(handle, ref pushCloudParam);
                Console.WriteLine($"相机：{info.serialNo} 设置oss参数{(success == 0 ? "成功" : "失败")}");

                QYClientDK.T_ImageCodec imageCodec = new QYClientDK.T_ImageCodec();
                success = QYClientDK.Net_QueryImageQualitySetup(handle, ref imageCodec);
                // Format and quality are written over the queried codec block, so its other fields
                // keep the camera's values.
                imageCodec.ucFmt = 2;
                imageCodec.ucQuality = 60;
                success = QYClientDK.Net_ImageQualitySetup(handle, ref imageCodec);
            }
            finally
            {
                // 关闭
                CloseClient(handle);
            }

            return true;
        }

        /// <summary>
        /// Undoes InitSdk; search and configuration cannot be used after this call.
        /// </summary>
        public void Dispose()
        {
            if (m_bFindDev)
            {
                m_bFindDev = false;
            }
            //资源释放
            QYClientDK.Net_UNinit();
        }

        public DeviceTypeEnum GetDeviceTypeEnum()
        {
            return DeviceTypeEnum.QY;
        }
    }
}
