/*
 * Holds a configuration XML string and edits the VALUE text of KEY elements, found by their name
 * attribute inside named SECTION elements. Each of the three single-field methods reparses the
 * stored string, changes one value and writes the serialized document back to the field, so
 * successive calls build on each other's edits. UpdateAllConfigurations reparses the same string,
 * sets protocol, MQTT and OSS values through UpdateNodeValue, and returns the result instead of
 * storing it. Errors are caught and printed to the console rather than thrown.
 */
using System;
using System.Xml;

namespace AlroRo
{
    // 摄像头配置修改类
    public class CameraConfigModifierXmlDoc
    {
        /// <summary>
        /// Current XML text. It is replaced only after a single-field update succeeds, so a failed
        /// or unmatched update leaves it as it was.
        /// </summary>
        private string _xmlStr;
        
        public CameraConfigModifierXmlDoc(string xmlStr)
        {
            // The string is not parsed here. Malformed XML only shows up when an update method
            // calls LoadXml, and it is reported there.
            _xmlStr = xmlStr;
        }
        
        // 更新ProtocolType
        public void UpdateProtocolType(int protocolTypeValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_xmlStr);
                
                // The leading // finds a CloudSpace section at any depth. If several match, only
                // the first in document order is changed.
                XmlNode node = doc.SelectSingleNode("//SECTION[@name='CloudSpace']/KEY[@name='ProtocolType']/VALUE");
                if (node != null)
                {
                    node.InnerText = protocolTypeValue.ToString();
                    // Reserializing here lets the next call, which reparses _xmlStr, see this
                    // change.
                    _xmlStr = doc.OuterXml;
                    Console.WriteLine($"ProtocolType已更新为: {protocolTypeValue}");
                }
                else
                {
                    Console.WriteLine("未找到ProtocolType节点");
                }
            }
            catch (Exception ex)
            {
                // Parse or XPath errors land here, and the stored string is left untouched.
                Console.WriteLine($"更新ProtocolType时出错: {ex.Message}");
            }
        }
        
        // 更新MQTTAddr
        public void UpdateMQTTAddress(string address)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_xmlStr);
                
                XmlNode node = doc.SelectSingleNode("//SECTION[@name='CloudSpace']/SECTION[@name='MQTT']/KEY[@name='MQTTAddr']/VALUE");
                if (node != null)
                {
                    node.InnerText = address;
                    _xmlStr = doc.OuterXml;
                    Console.WriteLine($"MQTTAddr已更新为: {address}");
                }
                else
                {
                    Console.WriteLine("未找到MQTTAddr节点");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"更新MQTTAddr时出错: {ex.Message}");
            }
        }
        
        // 更新MQTTPort
        public void UpdateMQTTPort(int port)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_xmlStr);
                
                XmlNode node = doc.SelectSingleNode("//SECTION[@name='CloudSpace']/SECTION[@name='MQTT']/KEY[@name='MQTTPort']/VALUE");
                if (node != null)
                {
                    node.InnerText = port.ToString();
                    _xmlStr = doc.OuterXml;
                    Console.WriteLine($"MQTTPort已更新为: {port}");
                }
                else
                {
                    Console.WriteLine("未找到MQTTPort节点");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"更新MQTTPort时出错: {ex.Message}");
            }
        }
        
        // 批量更新所有相关配置
        public string UpdateAllConfigurations(int protocolType, string mqttAddr, int mqttPort, 
            string mqttUser, string mqttPwd, int rtdInterval, string pubTopic, string subTopic)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The edits below work on a fresh copy and are never written back to _xmlStr, so
                // later single-field calls start from the XML as it was before the batch.
                doc.LoadXml(_xmlStr);
                
                // 更新ProtocolType
                XmlNode protocolNode = doc.SelectSingleNode("//SECTION[@name='CloudSpace']");
                if (protocolNode != null )
                {
                    UpdateNodeValue(protocolNode, "ProtocolType", protocolType.ToString());
                    // IsOpenCloudSpace is always set to 1, whatever the arguments are.
                    UpdateNodeValue(protocolNode,"IsOpenCloudSpace", "1");
                }
                
                // 更新MQTT相关配置
                XmlNode mqttNode = doc.SelectSingleNode("//SECTION[@name='CloudSpace']/SECTION[@name='MQTT']");
                if (mqttNode != null)
                {
                    UpdateNodeValue(mqttNode, "MQTTAddr", mqttAddr);
                    UpdateNodeValue(mqttNode, "MQTTPort", mqttPort.ToString());
                    UpdateNodeValue(mqttNode, "MQTTUser", mqttUser);
                    UpdateNodeValue(mqttNode, "MQTTPassword", mqttPwd);
                    UpdateNodeValue(mqttNode, "RtdTimeInterval", rtdInterval.ToString());
                    UpdateNodeValue(mqttNode, "PublishTopic", pubTopic);
                    UpdateNodeValue(mqttNode, "SubscribeTopic", subTopic);
                }

                // The OSS values are read unconditionally but used only when an OSS section exists
                // under MQTT.
                OssSettings oss = ConfigHelp.Oss;
                // When mqttNode is null, the null-conditional gives null and the whole OSS block
                // is skipped.
                XmlNode ossNode = mqttNode?.SelectSingleNode("SECTION[@name='OSS']");
                if (ossNode != null)
                {
                    UpdateNodeValue(ossNode, "Endpoint", oss.OssAddress);
                    UpdateNodeValue(ossNode, "BucketName", oss.OssBucket);
                    UpdateNodeValue(ossNode, "AccessKey", oss.OssAccessKey);
                    UpdateNodeValue(ossNode, "Secretkey", oss.OssSecretKey);
                    UpdateNodeValue(ossNode, "Dir", "landeza-img");
                }
                
                Console.WriteLine($"所有配置更新成功");
                // The XML is returned even if some sections or keys were missing, because those
                // are skipped without an error.
                return doc.OuterXml;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"更新配置时出错: {ex.Message}");
                // A null return marks a parse or other failure, so callers must check for it
                // before using the result.
                return null;
            }
        }
        
        // 辅助方法：更新节点值
        private void UpdateNodeValue(XmlNode parent, string keyName, string value)
        {
            // The relative path matches only KEY elements that are direct children of parent. A
            // missing key is ignored, and no element is created.
            XmlNode valueNode = parent.SelectSingleNode($"KEY[@name='{keyName}']/VALUE");
            if (valueNode != null)
            {
                valueNode.InnerText = value;
            }
        }
    }
}
