/*
 * Connects a fourth camera family, the most involved of the handlers. FindDevice starts a
 * callback-driven search. For each IPv4 device, the callback connects, reads the software version
 * and asks the device-info endpoint for the product type. SetDeviceConfig sends fixed HTTP
 * requests for image, trigger and push settings, then branches on that product type. Types
 * containing C get the MQTT block and topic list through binary configuration calls. The listed
 * R-series types get a generated server_conf.json, uploaded by FTP with the rest of their package,
 * followed by a reboot.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace AlroRo.DeviceSDK.ZSDevice
{
    public class ZSSdkImpl : IDeviceHandle
    {
        #region Variable define
        /// <summary>
        /// Set when the search starts with result 0; StopFind calls the library only while it is
        /// set.
        /// </summary>
        private bool m_bFindDev; // 是否已开始搜索设备
        public IntPtr hwndMain;
        private const int MSG_DEVICE_INFO = 0x0902; //搜索到一个在线节点的消息ID
        #endregion

        /// <summary>
        /// Kept in a field so the delegate is not collected while the library may call it.
        /// </summary>
        VzClientSDK.VZLPRC_FIND_DEVICE_CALLBACK_EX find_DeviceCB = null;

        private addDeviceInfo findFunc;


        /// <summary>
        /// Builds the MQTT and cloud-storage block written to the camera. The broker password and
        /// the storage secret pass through EncryptAesB64UserInfo into builders of 128 characters.
        /// Text fields are cut to the native lengths: 128 for addresses and keys, 64 for the user
        /// name and picture mode, and 256 for res.
        /// </summary>
        private VzClientSDK.MQTT_CONFIG_PARAM getConfig(MqttConfigDada mqttConfig)
        {
            var mqtt = ConfigHelp.Mqtt;
            var oss = ConfigHelp.Oss;
            System.Text.StringBuilder pwd = new System.Text.StringBuilder(128);
            // Each builder holds at most 128 characters, and the encrypted text is then truncated
            // again to 128.
            VzClientSDK.EncryptAesB64UserInfo(mqttConfig.password, pwd, 128);

            System.Text.StringBuilder ossPwd = new System.Text.StringBuilder(128);
            VzClientSDK.EncryptAesB64UserInfo(oss.OssSecretKey, ossPwd, 128);

            System.Text.StringBuilder ossSecret = new System.Text.StringBuilder(128);
            VzClientSDK.EncryptAesB64UserInfo(oss.OssSecretKey, ossSecret, 128);

            // Booleans become 1 or 0. A non-numeric port makes Convert.ToInt32 throw, and because
            // SetDeviceConfig calls getConfig before opening the camera, that exception reaches
            // the caller with no connection made.
            return new VzClientSDK.MQTT_CONFIG_PARAM
            {
                enable = mqtt.Enable ? 1 : 0,
                check_off_line = mqtt.CheckOffline ? 1 : 0,
                heart_interval = mqtt.HeartInterval,
                mqtt_type = 1,
                timeout = mqtt.Timeout,
                server_addr = Utils.TruncateString(mqttConfig.cameraMqtt, 128),
                server_port = Convert.ToInt32(mqttConfig.cameraMqttPort),
                server_pwd = Utils.TruncateString(pwd.ToString(), 128),
                server_username = Utils.TruncateString(mqttConfig.userName, 64),

                oss_addr = Utils.TruncateString(oss.OssAddress, 128),
                oss_bucket = Utils.TruncateString(oss.OssBucket, 128),
                oss_download_addr = Utils.TruncateString(oss.OssDownloadAddress, 128),
                oss_id = oss.OssId,
                oss_key = Utils.TruncateString(oss.OssAccessKey, 128),
                oss_secret = Utils.TruncateString(ossPwd.ToString(), 128),
                oss_username = Utils.TruncateString(oss.OssAccessKey, 128),
                oss_pwd = Utils.TruncateString(ossSecret.ToString(), 128),
                pic_mode = Utils.TruncateString(oss.PicMode, 64),

                bigpic_enable = oss.BigPicEnable ? 1 : 0,
                smallpic_enable = oss.SmallPicEnable ? 1 : 0,
                res = Utils.TruncateString(oss.Res, 256)
            };
        }

        /// <summary>
        /// SetDeviceConfig's log treats a returned 0 as a failed open.
        /// </summary>
        private int OpenClient(string ip, UInt16 nPort, string userName = "admin", string pwd = "admin")
        {
            return VzClientSDK.VzLPRClient_Open(ip, nPort, userName, pwd);
        }

        private int CloseClient(int handle)
        {
            return VzClientSDK.VzLPRClient_Close(handle);
        }
        /// <summary>
        /// Copies the block through an unmanaged buffer of the struct's size, which is freed before
        /// returning. output is filled whatever the return code, so callers must check the return
        /// value before using it.
        /// </summary>
        private int getCameraMqttTopicList(int handleId, short channel, ref VzClientSDK.MQTT_TOPIC_LIST output)
        {
            int outputSize = Marshal.SizeOf(typeof(VzClientSDK.MQTT_TOPIC_LIST));
            IntPtr outputPtr = Marshal.AllocHGlobal(outputSize);
            int re = VzClientSDK.VzLPRClient_GetCameraConfig(handleId, 1214, 0, outputPtr, outputSize);
            output = (VzClientSDK.MQTT_TOPIC_LIST)Marshal.PtrToStructure(outputPtr, typeof(VzClientSDK.MQTT_TOPIC_LIST));

            Marshal.FreeHGlobal(outputPtr);
            return re;
        }
        /// <summary>
        /// Same buffer pattern as the topic-list read, for the MQTT parameter block.
        /// </summary>
        private int getCameraMqttParam(int handleId, short channel, ref VzClientSDK.MQTT_CONFIG_PARAM output)
        {
            int outputSize = Marshal.SizeOf(typeof(VzClientSDK.MQTT_CONFIG_PARAM));
            IntPtr outputPtr = Marshal.AllocHGlobal(outputSize);
            int re = VzClientSDK.VzLPRClient_GetCameraConfig(handleId, 1216, 0, outputPtr, outputSize);
            output = (VzClientSDK.MQTT_CONFIG_PARAM)Marshal.PtrToStructure(outputPtr, typeof(VzClientSDK.MQTT_CONFIG_PARAM));
            Marshal.FreeHGlobal(outputPtr);
            return re;
        }

        /// <summary>
        /// Marshals the struct into a buffer of its own size, sends it and frees the buffer; the
        /// library's return code is passed back, with 0 treated as success by callers.
        /// </summary>
        private int setCameraMqttTopicList(int handleId, short channel, VzClientSDK.MQTT_TOPIC_LIST input)
        {
            int outputSize = Marshal.SizeOf(input);
            IntPtr outputPtr = Marshal.AllocHGlobal(outputSize);
            Marshal.StructureToPtr(input, outputPtr, true);
            int re = VzClientSDK.VzLPRClient_SetCameraConfig(handleId, 1215, 0, outputPtr, outputSize);
            Marshal.FreeHGlobal(outputPtr);
            return re;
        }
        private int setCameraMqttParam(int handleId, short channel, VzClientSDK.MQTT_CONFIG_PARAM input)
        {
            int outputSize = Marshal.SizeOf(input);
            IntPtr outputPtr = Marshal.AllocHGlobal(outputSize);
            Marshal.StructureToPtr(input, outputPtr, true);
            int re = VzClientSDK.VzLPRClient_SetCameraConfig(handleId, 1217, 0, outputPtr, outputSize);
            Marshal.FreeHGlobal(outputPtr);
            return re;
        }
        private string getRemoteSoftWareVersion(int handle)
        {
            //获取远程服务器软件版本信息
            int iAppMainVer = 0, iAppSubVer = 0, iAppTime = 0, iAppSeqVer = 0;
            int ret = VzClientSDK.VzLPRClient_GetRemoteSoftWareVersion(handle, ref iAppMainVer, ref iAppSubVer, ref iAppTime, ref iAppSeqVer);
            if (ret == 0)
            {
                return $"{iAppMainVer}.{iAppSubVer}.{iAppTime}.{iAppSeqVer}";
            }
            return "";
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
                // Only the first callback is kept. Later calls reuse the existing delegate and
                // ignore func.
                findFunc = func;
                find_DeviceCB = new VzClientSDK.VZLPRC_FIND_DEVICE_CALLBACK_EX(FIND_DEVICE_CALLBACK_EX);   //为调用CallBack方式函数创建委托对象
            }
            //启动设备搜索
            VzClientSDK.VZLPRClient_StopFindDevice();
            // Any running search is stopped first, so a repeated call restarts it instead of
            // running two at once.
            if (VzClientSDK.VZLPRClient_StartFindDeviceEx(find_DeviceCB, IntPtr.Zero) == 0)
            {
                m_bFindDev = true;
            }
            // A failed start leaves the flag unchanged, so true can come from an earlier search.
            return m_bFindDev;
        }
        private void FIND_DEVICE_CALLBACK_EX(string pStrDevName, string pStrIPAddr, UInt16 usPort1, UInt16 usPort2, UInt32 SL, UInt32 SH, string netmask, string gateway, IntPtr pUserData)
        {
            // The serial is the hex form of SH, a dash, then the hex form of SL, high part first.
            string serialNo = Utils.Int32ToHexString(SH) + "-" + Utils.Int32ToHexString(SL);
            DeviceInfo info = new DeviceInfo
            {
                ip = pStrIPAddr,
                port = usPort1,
                serialNo = serialNo
            };
            if (!Utils.IsIPv4(info.ip))
            {
                return;
            }

            // Every device found costs one connection. The version read and the device-info
            // request share the handle, which is closed before the reply is parsed.
            int handle = OpenClient(pStrIPAddr, usPort1);
            string version = getRemoteSoftWareVersion(handle);

            int pBufSize = 1024 * 1024;
            byte[] pInBuf = new byte[pBufSize];
            string strRequestMsg = "{\"type\":\"get_device_info\"}";
            // The size argument lets the reply fill at most 10 KiB of the 1 MiB buffer.
            VzClientSDK.VzLPRClient_HttpTransSend(handle, "/systemjson.php", strRequestMsg, pInBuf, 1024 * 10, 0);
            CloseClient(handle);
            // The whole buffer is decoded as UTF-8 and the trailing NULs are trimmed.
            string resultData = System.Text.Encoding.GetEncoding("utf-8").GetString(pInBuf).Trim('\0');
            // A reply that does not parse is dropped like an empty one: an exception must not
            // leave this callback for the SDK.
            VzDeviceInfo obj = null;
            try
            {
                obj = JsonConvert.DeserializeObject<VzDeviceInfo>(resultData);
            }
            catch (JsonException e)
            {
                Console.WriteLine(e.Message);
            }
            // A device whose reply lacks body.ext_info is not reported.
            if (obj != null && obj.body != null && obj.body.ext_info != null)
            {

                // product_ver wins over product_type; this string later chooses the branch in
                // SetDeviceConfig.
                info.type = obj.body.ext_info.product_ver != null ? obj.body.ext_info.product_ver : obj.body.ext_info.product_type;
                info.version = version;
                if (findFunc != null)
                {
                    findFunc(info);
                }
            }
        }
        /// <summary>
        /// 停止搜索设备
        /// </summary>
        /// <returns></returns>
        public bool StopFind()
        {
            if (m_bFindDev)
            {
                VzClientSDK.VZLPRClient_StopFindDevice();
                m_bFindDev = false;
            }

            return true;
        }
        public bool SetDeviceConfig(DeviceInfo info, MqttConfigDada mqttConfig)
        {

            // Built before the camera is opened, so a bad port fails outside the try block.
            var pMqttConfig = getConfig(mqttConfig);
            VzClientSDK.MQTT_TOPIC_LIST cameraMqttTopicList = new VzClientSDK.MQTT_TOPIC_LIST();

            int handle = OpenClient(info.ip, 80);
            try
            {
                Console.WriteLine($"相机：{info.serialNo} 连接{(handle != 0 ? "成功" : "失败")}");
                int pBufSize = 1024 * 1024;
                // Each request gets a fresh buffer so its logged reply does not mix with the
                // previous one; the replies are only logged, never checked.
                byte[] pInBuf = new byte[pBufSize];

                string strRequestMsg = "{\"type\":\"set_alg_prm\",\"module\":\"ALG_REQUEST_MESSAGE\",\"body\":{\"rule_chn\":65535,\"alg_chn\":0,\"param\":{\"result_prm\":{\"image_resolution\":8,\"image_quality\":90}}}}";
                VzClientSDK.VzLPRClient_HttpTransSend(handle, "/request.php", strRequestMsg, pInBuf, 1024 * 10, 0);
                Console.WriteLine("设置图片大小：" + System.Text.Encoding.Default.GetString(pInBuf).Replace("\0", "").Trim());

                pInBuf = new byte[pBufSize];
                strRequestMsg = "{\"type\":\"set_trigger_mode\",\"module\":\"ALG_REQUEST_MESSAGE\",\"rule_chn\":65535,\"body\":{ \"trigger_mode\":1}}";
                VzClientSDK.VzLPRClient_HttpTransSend(handle, "/request.php", strRequestMsg, pInBuf, 1024 * 10, 0);
                Console.WriteLine("设置识别类型：" + System.Text.Encoding.Default.GetString(pInBuf).Replace("\0", "").Trim());

                // HttpConfigGenerator builds both push requests from a scheme name and the
                // loopback address.
                strRequestMsg = HttpConfigGenerator.getHttpConfig("BUS_SCHEME_REQUEST", "127.0.0.1");
                pInBuf = new byte[pBufSize];
                VzClientSDK.VzLPRClient_HttpTransSend(handle, "/request.php", strRequestMsg, pInBuf, 1024 * 10, 0);
                Console.WriteLine("设置http参数:" + System.Text.Encoding.Default.GetString(pInBuf).Replace("\0", "").Trim());


                pInBuf = new byte[pBufSize];
                strRequestMsg = HttpConfigGenerator.getHttpConfig("HTTPSENDER_MSG_FOR_CONFIG_ALL", "127.0.0.1");
                VzClientSDK.VzLPRClient_HttpTransSend(handle, "/request.php", strRequestMsg, pInBuf, 1024 * 10, 0);
                Console.WriteLine("设置http参数:" + System.Text.Encoding.Default.GetString(pInBuf).Replace("\0", "").Trim());

                // The upper-case test runs before the R-series names, so any type containing C,
                // whatever else it contains, takes this branch.
                if (info.type.ToUpper().Contains("C"))
                {
                    getCameraMqttTopicList(handle, 0, ref cameraMqttTopicList);
                    if (setCameraMqttParam(handle, 0, pMqttConfig) == 0)
                    {
                        //获取mqtt主题列表
                        if (getCameraMqttTopicList(handle, 0, ref cameraMqttTopicList) == 0)
                        {
                            if (cameraMqttTopicList.item_count > 0)
                            {
                                for (int i = 0; i < cameraMqttTopicList.item_count; i++)
                                {
                                    //去配置文件里将 mqttTopicDic 里和 item[count][i].short_name 一样的 认为是一样的topic的共用相同的pub sub 如果没有仍然使用原来的pub sub
                                    if (ConfigHelp.GetTopicByShortName(cameraMqttTopicList.items[i].short_name) != null)
                                    {
                                        cameraMqttTopicList.items[i].pub = ConfigHelp.GetTopicByShortName(cameraMqttTopicList.items[i].short_name).Pub;
                                        cameraMqttTopicList.items[i].sub = ConfigHelp.GetTopicByShortName(cameraMqttTopicList.items[i].short_name).Sub;
                                        cameraMqttTopicList.items[i].enable = ConfigHelp.GetTopicByShortName(cameraMqttTopicList.items[i].short_name).Enable ? 1 : 0;
                                    }
                                }
                                // Only a successful topic-list write returns true. Any failure on
                                // this path, or an empty list, falls through to SetOutputImageSize
                                // and then to false.
                                if (setCameraMqttTopicList(handle, 0, cameraMqttTopicList) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    VzClientSDK.VzLPRClient_SetOutputImageSize(handle, 5, 60);
                }
                else
                {
                    // The package folder sits under the entry assembly's folder and is picked by
                    // the first match: RM, R5-V2.0, R5D, then R5L, R3 or R5-V1.0. A type R5D-X
                    // goes to R5D; any other type returns false before a file is written.
                    string currentPath = Path.GetDirectoryName(
                          System.Reflection.Assembly.GetEntryAssembly().Location
                      );
                    if (info.type.ToUpper().Contains("RM"))
                    {
                        currentPath = currentPath + "\\VZRPackage\\RM";
                    }
                    else if (info.type.ToUpper().Contains("R5-V2.0"))
                    {
                        currentPath = currentPath + "\\VZRPackage\\R5_V2.0";
                    }
                    else if (info.type.ToUpper().Contains("R5D"))
                    {
                        currentPath = currentPath + "\\VZRPackage\\R5D";
                    }
                    else if (info.type.ToUpper().Contains("R5L") || info.type.ToUpper().Contains("R3") || info.type.ToUpper().Contains("R5-V1.0"))
                    {
                        currentPath = currentPath + "\\VZRPackage\\R3_R5L";
                    }
                    else
                    {
                        return false;
                    }

                    // Broker and cloud addresses come from mqttConfig; image sending is switched
                    // off and offline mode on.
                    VzR.ServerConfig serverConfig = new VzR.ServerConfig();
                    serverConfig.cloud_ip = mqttConfig.cloudDomain;
                    serverConfig.server_ip = mqttConfig.cameraMqtt;
                    serverConfig.server_port = Convert.ToInt32(mqttConfig.cameraMqttPort);
                    serverConfig.mqtt_user_name = mqttConfig.userName;
                    serverConfig.mqtt_password = mqttConfig.password;

                    serverConfig.send_big_image = 0;
                    serverConfig.send_small_image = 0;
                    serverConfig.open_offline = 1;

                    var serverConfigJson = JsonConvert.SerializeObject(serverConfig);

                    // Overwrites any earlier server_conf.json in the shared package folder, so the
                    // folder must be writable by this process.
                    File.WriteAllText(currentPath + "\\server_conf.json", serverConfigJson);

                    VzR.FtpUploader uploader = new VzR.FtpUploader(info.ip, "admin", "123456", 21);
                    string remoteBasePath = "/";
                    // The whole package folder, including the new file, is uploaded to the camera
                    // root; the camera reboots whatever the result, and the upload result is
                    // returned.
                    bool success = uploader.UploadDirectory(handle, currentPath, remoteBasePath);

                    // 重启相机
                    VzClientSDK.VzLPRClient_RebootDVR(handle);

                    return success;
                }
            }
            catch (Exception e)
            {
                // Exceptions from the requests, the file write or the upload are logged and give
                // false; finally still closes the handle.
                Console.WriteLine(e.Message);
            }
            finally
            {
                CloseClient(handle);
            }

            return false;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public bool InitSdk()
        {
            //初始化环境
            VzClientSDK.VzLPRClient_Setup();
            // Clears the search flag so StopFind makes no library call until a new search starts.
            m_bFindDev = false;//搜索状态重置
            return true;
        }
        // 获取设备枚举
        public DeviceTypeEnum GetDeviceTypeEnum()
        {
            return DeviceTypeEnum.ZS;
        }
        /// <summary>
        /// Each handle is closed inside the call that opened it, so nothing is held here.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
