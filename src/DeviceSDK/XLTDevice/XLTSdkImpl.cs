/*
 * Connects a third camera family. FindDevice runs one synchronous search into a fixed array and
 * reports each IPv4 result. SetDeviceConfig reads the camera's XML parameter document and has
 * CameraConfigModifierXmlDoc rewrite its broker and topic settings. It then writes the document
 * back, opening and closing its own handle. InitSdk and StopFind return false without doing
 * anything.
 */
using System;
using System.Xml;

namespace AlroRo.DeviceSDK.XLTDevice
{
    internal class XLTSdkImpl : IDeviceHandle
    {
        #region Variable define
        private bool m_bFindDev; // 是否已开始搜索设备
        public IntPtr hwndMain;
        /// <summary>
        /// Set by the first FindDevice only; later calls keep reporting to that callback.
        /// </summary>
        private addDeviceInfo findFunc;
        #endregion
        public bool FindDevice(addDeviceInfo func)
        {
            if (findFunc == null)
            {
                findFunc = func;
            }
            // Up to 200 entries fit; after the call nCount is the number to read, so 3 found means
            // devs[0] to devs[2].
            int nCount = 200;
            XltLPRSDK.CDevBasicInfo[] devs = new XltLPRSDK.CDevBasicInfo[nCount];
            int ret = XltLPRSDK.HVAPI_SearchDeviceEx(devs, ref nCount);
            if (ret == 0 && nCount > 0)
            {
                for (int i = 0; i < nCount; i++)
                {
                    XltLPRSDK.CDevBasicInfo dev = devs[i];
                    FIND_DEVICE_CALLBACK_EX(dev.szSN, dev.szIP, dev.szDevVersion);
                }
                return true;
            }
            // False when the search fails or finds nothing.
            return false;
        }
        /// <summary>
        /// The port is fixed at 80, and the version comes from the search record, so no connection
        /// is needed.
        /// </summary>
        private void FIND_DEVICE_CALLBACK_EX(string serialNO, string ip, string szDevVersion)
        {
            DeviceInfo info = new DeviceInfo
            {
                ip = ip,
                port = 80,
                serialNo = serialNO,
            };
            if (!Utils.IsIPv4(info.ip))
            {
                return;
            }
            info.type = "信路通";
            info.version = szDevVersion;
            if (findFunc != null)
            {
                findFunc(info);
            }
        }

        public DeviceTypeEnum GetDeviceTypeEnum()
        {
            return DeviceTypeEnum.XLT;
        }

        public bool InitSdk()
        {
            return false;
        }

        public bool SetDeviceConfig(DeviceInfo info, MqttConfigDada mqttConfig)
        {
            IntPtr hd = XltLPRSDK.HVAPI_OpenEx(info.ip,null);
            if (hd == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                // The document is read into a 1 MiB buffer; only the first pInCfgLen bytes are
                // decoded as GB2312, and trailing NULs are trimmed.
                int pInCfgBufSize = 1024 * 1024;
                byte[] pInCfgBuf = new byte[pInCfgBufSize];
                int pInCfgLen = 0;
                int ret = XltLPRSDK.HVAPI_GetParamEx(hd, pInCfgBuf, pInCfgBufSize, out pInCfgLen);
                if (ret != 0)
                {
                    return false;
                }

                string xmlStr = System.Text.Encoding.GetEncoding("GB2312").GetString(pInCfgBuf, 0, pInCfgLen).Trim('\0');
                CameraConfigModifierXmlDoc modifier = new CameraConfigModifierXmlDoc(xmlStr);

                // 更新所有配置（异步下发和主动上传都使用3）
                string uploadTopic = string.Format("upload/{0}", info.serialNo);
                // Both topics end in the serial, so serial ABC gives upload/ABC and command/ABC.
                string subTopic = string.Format("command/{0}", info.serialNo);
                xmlStr = modifier.UpdateAllConfigurations(
                    3,                            // 下发主题 下发图片 主动上传主题 主动上传图片
                    mqttConfig.cameraMqtt,        // MQTT服务器地址
                    Convert.ToInt32(mqttConfig.cameraMqttPort),                 // MQTT端口
                    mqttConfig.userName,                  // MQTT用户名
                    mqttConfig.password,                 // MQTT密码
                    30,                            // 超时时间
                    uploadTopic,           // 上传主题
                    subTopic           // 订阅主题
                );
                // A document that does not parse gives null; the camera keeps its own.
                if (xmlStr == null)
                {
                    return false;
                }
                // The SDK reads the document up to its first NUL, so one is sent after the text.
                ret = XltLPRSDK.HVAPI_SetParamEx(hd, System.Text.Encoding.GetEncoding("GB2312").GetBytes(xmlStr + "\0"));

                return ret == 0;
            }
            finally
            {
                // Runs on every path after a successful open, including a throw from the port
                // conversion.
                XltLPRSDK.HVAPI_CloseEx(hd);
            }
        }

        public static void UpdateMqttConfig(string xmlFilePath)
        {

        }


        /// <summary>
        /// 辅助方法：更新KEY/VALUE结构的配置项
        /// </summary>
        private static void UpdateKeyValue(XmlNode parentNode, string keyName, string newValue, string type)
        {
            // Finds the KEY child whose name attribute equals keyName, then sets its VALUE text
            // and, if present, its type attribute. A missing KEY or VALUE is only logged and never
            // created.
            XmlNode keyNode = parentNode.SelectSingleNode($"KEY[@name='{keyName}']");
            if (keyNode != null)
            {
                XmlNode valueNode = keyNode.SelectSingleNode("VALUE");
                if (valueNode != null)
                {
                    valueNode.InnerText = newValue;

                    // 更新类型属性（如果存在）
                    XmlAttribute typeAttr = valueNode.Attributes["type"];
                    if (typeAttr != null)
                    {
                        typeAttr.Value = type;
                    }

                    Console.WriteLine($"已更新 {keyName} = {newValue}");
                }
                else
                {
                    Console.WriteLine($"未找到 {keyName} 的VALUE节点");
                }
            }
            else
            {
                Console.WriteLine($"未找到KEY节点: {keyName}");
            }
        }

        /// <summary>
        /// Returns false because this search has nothing running to stop.
        /// </summary>
        public bool StopFind()
        {
            return false;
        }

        public void Dispose()
        {

        }
    }
}
