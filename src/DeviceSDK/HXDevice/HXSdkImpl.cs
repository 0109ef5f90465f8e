/*
 * Connects one family of cameras to IDeviceHandle through its native client library. InitSdk
 * starts the library. FindDevice runs one search and turns each line of the reply into a
 * DeviceInfo. SetDeviceConfig pushes broker and object-storage settings to a single camera.
 * Discovery and configuration each open a short-lived device handle and close it before they
 * return. Between calls, only the search flag and the callback stored by FindDevice are kept, and
 * FIND_DEVICE_CALLBACK_EX reads that callback for each device found.
 */
using System;
using System.Text;
namespace AlroRo.DeviceSDK.HXDevice
{
    /// <summary>
    /// 华夏
    /// </summary>
    public class HXSdkImpl : IDeviceHandle
    {
        #region Variable define
        /// <summary>
        /// Set once a search has run and cleared by InitSdk and StopFind; the search finishes
        /// inside FindDevice, so the flag only records that one took place.
        /// </summary>
        private bool m_bFindDev; // 是否已开始搜索设备
        public IntPtr hwndMain;
        /// <summary>
        /// Replaced on every FindDevice call; FIND_DEVICE_CALLBACK_EX reports nothing while it is
        /// null.
        /// </summary>
        private addDeviceInfo findFunc;
        #endregion
        public bool InitSdk()
        {
            //初始化环境
            HxClientSdk.ICE_IPCSDK_Init();
            m_bFindDev = false; //搜索状态重置
            return true;
        }

        /// <summary>
        /// Only the address reaches the library; SetDeviceConfig treats IntPtr.Zero as a failed
        /// open.
        /// </summary>
        private IntPtr OpenClient(string ip, UInt16 nPort, string userName = "admin", string pwd = "admin")
        {
            return HxClientSdk.ICE_IPCSDK_OpenDevice(ip);
        }
        private int CloseClient(IntPtr handle)
        {
            HxClientSdk.ICE_IPCSDK_Close(handle);
            return 1;
        }
        /// <summary>
        /// A query result other than 1 gives an empty version; on success the camera's szAppTime
        /// field is used as the version.
        /// </summary>
        private string getRemoteSoftWareVersion(IntPtr handle)
        {
            //获取远程服务器软件版本信息
            ICE_CameraInfo cameraInfo = new ICE_CameraInfo();
            if (HxClientSdk.ICE_IPCSDK_GetCameraInfo(handle, ref cameraInfo) == 1)
            {
                return cameraInfo.szAppTime;
            }
            return "";
        }
        public bool FindDevice(addDeviceInfo func)
        {
            findFunc = func;
            // The reply is read right after the call, so every device is reported before
            // FindDevice returns.
            StringBuilder pwDevFrameBuf = new StringBuilder(4096);
            HxClientSdk.ICE_IPCSDK_SearchDev(pwDevFrameBuf);
            string result = pwDevFrameBuf.ToString();
            string[] lines = result.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] parts = line.Split(' ');
                if (parts.Length >= 2)
                {
                    string serialNo = parts[0];
                    string ipAddress = parts[1];
                    FIND_DEVICE_CALLBACK_EX(serialNo, ipAddress);
                }
            }

            // True even when no line matched.
            m_bFindDev = true;
            return m_bFindDev;
        }
        private void FIND_DEVICE_CALLBACK_EX(string serialNO, string ip)
        {
            // The port is fixed at 80 and dashes are removed from the serial, so AB-12 is reported
            // as AB12.
            DeviceInfo info = new DeviceInfo
            {
                ip = ip,
                port=80,
                serialNo = serialNO.Replace("-","")
            };
            // A non-IPv4 address is dropped before any connection is attempted.
            if (!Utils.IsIPv4(info.ip))
            {
                return;
            }
            info.type = "华夏";

            // The connection exists only to read the version and is closed straight after; the
            // device is still reported when that read fails, with an empty version.
            IntPtr handle = OpenClient(ip, 80);

            info.version = getRemoteSoftWareVersion(handle);
            CloseClient(handle);
            if (findFunc != null)
            {
                findFunc(info);
            }
        }
        /// <summary>
        /// 停止搜索设备
        /// </summary>
        /// <returns></returns>
        public bool StopFind()
        {
            // The search already ended inside FindDevice, so only the flag is cleared.
            if (m_bFindDev)
            {
                m_bFindDev = false;
            }
            return true;
        }

        /// <summary>
        /// Reads the camera's MQTT block, overwrites the fields below and writes it back, so any
        /// field not set here keeps the camera's value. Returns false when the camera cannot be
        /// opened or the block cannot be read or written; nothing is written after a failed read.
        /// </summary>
        public bool SetDeviceConfig(DeviceInfo info, MqttConfigDada mqttConfig)
        {

            IntPtr handle = OpenClient(info.ip, 80);
            Console.WriteLine($"相机：{info.serialNo} 连接{(handle!= IntPtr.Zero ? "成功" : "失败")}");
            if (handle == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                // Broker address, port and credentials come from mqttConfig; the heartbeat
                // interval and the storage account come from ConfigHelp.
                var mqtt = ConfigHelp.Mqtt;
                var oss = ConfigHelp.Oss;

                //获取mqtt配置
                var mqttCfg = new HxClientSdk.T_MqttCfgParam();
                uint success = HxClientSdk.ICE_IPCSDK_GetMqttCfg(handle, ref mqttCfg);


                Console.WriteLine($"相机：{info.serialNo} 获取mqtt参数{(success == 1 ? "成功" : "失败")}");
                if (success != 1)
                {
                    return false;
                }

                mqttCfg.iMqttEn = 1;
                mqttCfg.iProtoType = 2; //2 http
                mqttCfg.iCamIdType = 0;    // 1 sn
                mqttCfg.iHeartEnable = 1;  //启用心跳
                mqttCfg.interval = mqtt.HeartInterval; //心跳间隔

                mqttCfg.iMaxSendCnt = 1;

                mqttCfg.iPostIoInStatEn = 1; //回传IO变化车辆信息
                mqttCfg.ioInNum = new byte[8] { 1, 1, 1, 1, 1, 1, 1, 1 };
                mqttCfg.iPostFullEn = 1; //回传大图
                mqttCfg.iPostCloseupEn = 0; //回传小图
                mqttCfg.iPostUart1DataEn = 1; //回传串口1数据
                mqttCfg.iPostUart2DataEn = 1; //回传串口2数据
                // Text fields pass through Utils.TruncateString with the native sizes: 64 for park
                // id, user name and password, 128 for the domains.
                mqttCfg.aucParkId = Utils.TruncateString("landeza", 64);
                mqttCfg.iAuthEn = 1;
                mqttCfg.iTimeOut = 3;
                mqttCfg.acDomain = Utils.TruncateString(mqttConfig.cameraMqtt, 128);
                // Convert.ToInt32 throws for a non-numeric port; the finally block still closes
                // the camera.
                mqttCfg.iPort = Convert.ToInt32(mqttConfig.cameraMqttPort);
                mqttCfg.acUserName = Utils.TruncateString(mqttConfig.userName, 64);
                mqttCfg.acPassword = Utils.TruncateString(mqttConfig.password,64);
                mqttCfg.iOssEn = 1;
                mqttCfg.iQos = 0;
                mqttCfg.iPicUploadType = 0;
                mqttCfg.iOssServerOpt = 0;
                mqttCfg.iOssTimeOut = 5;

                // The storage domain is the bucket and the address joined by a dot, so bucket b
                // and address x.com give b.x.com.
                mqttCfg.aucOssDomain = Utils.TruncateString(oss.OssBucket + "." + oss.OssAddress, 128);
                // Key and secret go in as UTF-8 bytes, copied into new zero-filled 64-byte arrays:
                // a 20-byte key leaves 44 trailing zeros, and bytes past 64 are cut off.
                byte[] accessKey = Encoding.UTF8.GetBytes(oss.OssAccessKey);
                byte[] accessSecret = Encoding.UTF8.GetBytes(oss.OssSecretKey);

                mqttCfg.acAccessKey = new byte[64]; 
                mqttCfg.acAccessSecret = new byte[64]; 

                Array.Copy(accessKey, mqttCfg.acAccessKey, Math.Min(accessKey.Length, mqttCfg.acAccessKey.Length));
                Array.Copy(accessSecret, mqttCfg.acAccessSecret, Math.Min(accessSecret.Length, mqttCfg.acAccessSecret.Length));

                //设置Mqtt配置
                success = HxClientSdk.ICE_IPCSDK_SetMqttCfg(handle, ref mqttCfg);
                Console.WriteLine($"相机：{info.serialNo} 设置mqtt参数{(success == 1 ? "成功" : "失败")}");
                return success == 1;
            }
            finally
            {
                // 关闭相机
                CloseClient(handle);
            }
        }

        public DeviceTypeEnum GetDeviceTypeEnum()
        {
            return DeviceTypeEnum.HX;
        }
        /// <summary>
        /// Each handle is closed inside the call that opened it, so there is nothing to release
        /// here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
