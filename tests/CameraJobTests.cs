/*
 * Drives each vendor's SDK wrapper (ZS, QY, HX, XLT) through Program.FindCameras and
 * Program.SetCameras in a temporary StandInFolder. It then reads back what the camera side holds:
 * a JSON state file per serial number, an XML parameter document, or the MQTT settings fetched
 * through the HX client. Each camera line gives a vendor tag, serial, address, version and model,
 * in that order. ZS lines may also end with a comma-separated topic list. Expected values come
 * from ConfigHelp, so the tests follow whatever broker and storage settings it loads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using AlroRo.DeviceSDK;
using AlroRo.DeviceSDK.HXDevice;
using AlroRo.DeviceSDK.QYDevice;
using AlroRo.DeviceSDK.XLTDevice;
using AlroRo.DeviceSDK.ZSDevice;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlroRo.Tests
{
    /// <summary>
    /// Each vendor's cameras found and set as Program joins the handles, through the stand-ins.
    /// </summary>
    public class CameraJobTests
    {
        /// <summary>
        /// Settings every camera is expected to end up with. They are read once from ConfigHelp and
        /// shared by every test in the class.
        /// </summary>
        private static readonly MqttConfigDada broker = ConfigHelp.MqttConfigDada;

        /// <summary>
        /// Searches with the one handle, then configures what was found while a LoadingForm lists
        /// the serial numbers. SetCameras must return an empty collection or the test fails here.
        /// The found pairs are returned so the caller can check each DeviceInfo.
        /// </summary>
        private static List<KeyValuePair<DeviceInfo, IDeviceHandle>> FindAndSet(IDeviceHandle handle)
        {
            var cameras = Program.FindCameras(new[] { handle });
            Assert.Empty(Program.SetCameras(cameras, new LoadingForm(cameras.Select(c => c.Key.serialNo).ToArray())));
            return cameras;
        }

        [Fact]
        public void ZsCamerasGetTheBrokerAndTheConfiguredTopics()
        {
            // The first camera's device-info reply is longer than the 10 KB offered, so it arrives
            // cut and does not parse.
            using (var folder = new StandInFolder(
                "ZS 1A2B3C4D-00000009 127.0.0.19 1.2.3.4 VZ-C3" + new string('x', 11000),
                "ZS 1A2B3C4D-00000001 127.0.0.11 1.2.3.4 VZ-C3 plate,gate,other",
                "ZS 1A2B3C4D-00000002 camera-2 1.2.3.4 VZ-C3 plate"))
            {
                // Opening and closing one client records the next handle number before the search
                // starts.
                int firstHandle = StandInCamera.Open("ZS", "127.0.0.11");
                StandInCamera.Close(firstHandle);
                // Of the three lines only the second yields a camera. The first is cut off, and
                // the third gives camera-2 where the others give an address.
                DeviceInfo info = Assert.Single(FindAndSet(new ZSSdkImpl())).Key;
                Assert.Equal(("1A2B3C4D-00000001", "1.2.3.4", "VZ-C3"), (info.serialNo, info.version, info.type));
                // Every client the search and the set opened is closed again.
                int lastHandle = StandInCamera.Open("ZS", "127.0.0.11");
                // The range runs from firstHandle up to but not including lastHandle. For example,
                // with firstHandle 5 and lastHandle 9, handles 5 to 8 must all report closed.
                Assert.All(Enumerable.Range(firstHandle, lastHandle - firstHandle), h => Assert.Null(StandInCamera.Opened(h)));

                // Each ZS camera keeps its state as a JSON file named by its serial number.
                JObject state = JObject.Parse(File.ReadAllText(folder.PathOf("1A2B3C4D-00000001.json")));
                Assert.Equal(broker.cameraMqtt, (string)state["mqtt"]["server_addr"]);
                Assert.Equal(int.Parse(broker.cameraMqttPort), (int)state["mqtt"]["server_port"]);
                Assert.Equal(broker.userName, (string)state["mqtt"]["server_username"]);
                // The expected secret comes from the same EncryptAesB64UserInfo call with a
                // 128-character buffer, so only the two results are compared.
                var secret = new StringBuilder(128);
                VzClientSDK.EncryptAesB64UserInfo(ConfigHelp.Oss.OssSecretKey, secret, 128);
                Assert.Equal(secret.ToString(), (string)state["mqtt"]["oss_secret"]);
                TopicSettings gate = ConfigHelp.GetTopicByShortName("gate");
                // Topics keep the order of the camera line, so index 1 is gate in
                // plate,gate,other. It must carry the gate settings' Pub and Sub and be enabled.
                Assert.Equal(new[] { gate.Pub, gate.Sub, "1" }, new[] { "pub", "sub", "enable" }.Select(k => (string)state["topics"][1][k]));
                // A topic the settings do not name keeps the camera's own values.
                Assert.Equal(new[] { "", "", "0" }, new[] { "pub", "sub", "enable" }.Select(k => (string)state["topics"][2][k]));
            }
        }

        [Fact]
        public void ZsSetAnswersFalseForACCameraWithoutTopics()
        {
            using (var folder = new StandInFolder("ZS 1A2B3C4D-00000003 127.0.0.12 1.2.3.4 VZ-C3"))
            {
                // A camera line with no topic list makes SetDeviceConfig answer false. Its state
                // file is still there, parses, and holds output_image_size.
                Assert.False(new ZSSdkImpl().SetDeviceConfig(new DeviceInfo { ip = "127.0.0.12", serialNo = "1A2B3C4D-00000003", type = "VZ-C3" }, broker));
                Assert.NotNull(JObject.Parse(File.ReadAllText(folder.PathOf("1A2B3C4D-00000003.json")))["output_image_size"]);
            }
        }

        [Fact]
        public void QyCamerasGetThePlatformOfTheSettings()
        {
            using (var folder = new StandInFolder("QY QY0001 127.0.0.21 V5.1 QY-M1"))
            {
                // QY reports serial, address and version exactly as the camera line gives them.
                DeviceInfo info = Assert.Single(FindAndSet(new QYSdkImpl())).Key;
                Assert.Equal(("127.0.0.21", "QY0001", "V5.1"), (info.ip, info.serialNo, info.version));

                JToken platform = JObject.Parse(File.ReadAllText(folder.PathOf("QY0001.json")))["platform"];
                // The port is compared as the configured string, and client_id must equal the
                // camera's serial number.
                Assert.Equal(new[] { broker.cameraMqtt, broker.cameraMqttPort, broker.userName, broker.password, "QY0001" },
                    new[] { "host", "port", "username", "password", "client_id" }.Select(k => (string)platform[k]));
            }
        }

        [Fact]
        public void HxCamerasGetTheBrokerAndTheStorageOfTheSettings()
        {
            using (new StandInFolder("HX HX-00-01 127.0.0.31 E-8.0-106 HX-1"))
            {
                DeviceInfo info = Assert.Single(FindAndSet(new HXSdkImpl())).Key;
                // The serial HX-00-01 in the camera line is reported as HX0001, with the dashes
                // removed.
                Assert.Equal(("HX0001", "E-8.0-106"), (info.serialNo, info.version));

                var cfg = new HxClientSdk.T_MqttCfgParam();
                // The settings are read back through a new client, and GetMqttCfg must answer 1
                // before its fields are compared.
                var handle = HxClientSdk.ICE_IPCSDK_OpenDevice("127.0.0.31");
                Assert.Equal(1u, HxClientSdk.ICE_IPCSDK_GetMqttCfg(handle, ref cfg));
                HxClientSdk.ICE_IPCSDK_Close(handle);
                // MQTT must be switched on and carry the broker's address, port, user and
                // password, with aucParkId set to landeza.
                Assert.Equal((1, broker.cameraMqtt, int.Parse(broker.cameraMqttPort), broker.userName, broker.password, "landeza"),
                    (cfg.iMqttEn, cfg.acDomain, cfg.iPort, cfg.acUserName, cfg.acPassword, cfg.aucParkId));
                // The OSS domain joins bucket and address with a dot. For example, bucket img and
                // address oss.local give img.oss.local.
                Assert.Equal(ConfigHelp.Oss.OssBucket + "." + ConfigHelp.Oss.OssAddress, cfg.aucOssDomain);
                // A camera that cannot be opened is not reported as configured.
                Assert.False(new HXSdkImpl().SetDeviceConfig(new DeviceInfo { ip = "127.0.0.39", serialNo = "HX0039" }, broker));
            }
        }

        [Fact]
        public void HxCapImgToFileWritesTheCamerasPicture()
        {
            using (var folder = new StandInFolder("HX HX-00-02 127.0.0.32 E-8.0-106 HX-1"))
            {
                // 5000 bytes counting 0 to 255 and wrapping, so any dropped, reordered or missing
                // byte shows in the comparison.
                byte[] picture = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
                // The picture is stored under the serial as the camera line writes it, dashes
                // included.
                File.WriteAllBytes(folder.PathOf("HX-00-02.jpg"), picture);
                var handle = HxClientSdk.ICE_IPCSDK_OpenDevice("127.0.0.32");
                HxClientSdk.CapImgToFile(handle, folder.PathOf("taken.jpg"));
                HxClientSdk.ICE_IPCSDK_Close(handle);
                // CapImgToFile must write exactly the stored bytes to the given path.
                Assert.Equal(picture, File.ReadAllBytes(folder.PathOf("taken.jpg")));
            }
        }

        [Fact]
        public void XltCamerasGetTheirParameterDocumentRewritten()
        {
            using (var folder = new StandInFolder("XLT XLT001 127.0.0.41 3.1.0 XLT-1"))
            {
                // Writing and reading both use GB2312, so the non-ASCII Name value survives the
                // round trip.
                Encoding gb2312 = Encoding.GetEncoding("GB2312");
                File.WriteAllBytes(folder.PathOf("XLT001.xml"), gb2312.GetBytes(
                    "<?xml version=\"1.0\" encoding=\"GB2312\"?><HvParam><SECTION name=\"CloudSpace\">" +
                    "<KEY name=\"ProtocolType\"><VALUE>0</VALUE></KEY><KEY name=\"Name\"><VALUE>停车场</VALUE></KEY>" +
                    "<SECTION name=\"MQTT\"><KEY name=\"MQTTAddr\"><VALUE /></KEY><KEY name=\"PublishTopic\"><VALUE /></KEY>" +
                    "<SECTION name=\"OSS\"><KEY name=\"BucketName\"><VALUE /></KEY></SECTION></SECTION></SECTION></HvParam>"));

                // XLT reports its type as the description of DeviceTypeEnum.XLT rather than the
                // model XLT-1 from the camera line.
                DeviceInfo info = Assert.Single(FindAndSet(new XLTSdkImpl())).Key;
                Assert.Equal(("信路通", "3.1.0"), (info.type, info.version));

                var doc = new XmlDocument();
                doc.LoadXml(gb2312.GetString(File.ReadAllBytes(folder.PathOf("XLT001.xml"))));
                // Returns the text of the VALUE under the first node matching the path, and throws
                // if the key is missing.
                string Value(string path) => doc.SelectSingleNode(path + "/VALUE").InnerText;
                // ProtocolType becomes 3, while Name, which the update does not set, keeps its
                // text.
                Assert.Equal("3", Value("//KEY[@name='ProtocolType']"));
                Assert.Equal("停车场", Value("//KEY[@name='Name']"));
                Assert.Equal(broker.cameraMqtt, Value("//KEY[@name='MQTTAddr']"));
                // PublishTopic is upload/ followed by the serial number.
                Assert.Equal("upload/XLT001", Value("//KEY[@name='PublishTopic']"));
                Assert.Equal(ConfigHelp.Oss.OssBucket, Value("//KEY[@name='BucketName']"));
            }
        }

        [Fact]
        public void XltSetAnswersFalseAndKeepsTheDocumentItCannotReadOrParse()
        {
            using (var folder = new StandInFolder("XLT XLT003 127.0.0.43 3.1.0 XLT-1", "XLT XLT004 127.0.0.44 3.1.0 XLT-1"))
            {
                // XLT003 has no document at all, while XLT004 has one that is not XML.
                File.WriteAllText(folder.PathOf("XLT004.xml"), "not a document");
                Assert.False(new XLTSdkImpl().SetDeviceConfig(new DeviceInfo { ip = "127.0.0.43", serialNo = "XLT003" }, broker));
                // A document that cannot be read must not be created by the failed set.
                Assert.False(File.Exists(folder.PathOf("XLT003.xml")));
                Assert.False(new XLTSdkImpl().SetDeviceConfig(new DeviceInfo { ip = "127.0.0.44", serialNo = "XLT004" }, broker));
                // A document that fails to parse must be left exactly as it was.
                Assert.Equal("not a document", File.ReadAllText(folder.PathOf("XLT004.xml")));
            }
        }

        [Fact]
        public void XltDocumentEndsWhereItsTextEndsWhateverItsLength()
        {
            using (var folder = new StandInFolder("XLT XLT002 127.0.0.42 3.1.0 XLT-1"))
            {
                // Eight lengths in a row, so one of them ends the written text on an 8-byte boundary.
                for (int pad = 0; pad < 8; pad++)
                {
                    // Each pass lengthens the attribute by one character, so the text grows one
                    // byte per pass and its length takes every remainder modulo 8.
                    File.WriteAllText(folder.PathOf("XLT002.xml"), $"<HvParam p='{new string('x', pad)}'><SECTION name='CloudSpace' /></HvParam>");
                    // The answer is ignored; only whether the written document still parses
                    // matters here.
                    new XLTSdkImpl().SetDeviceConfig(new DeviceInfo { ip = "127.0.0.42", serialNo = "XLT002" }, broker);
                    // LoadXml throws on any bytes left past the closing root tag, which fails the
                    // test.
                    new XmlDocument().LoadXml(File.ReadAllText(folder.PathOf("XLT002.xml")));
                }
            }
        }
    }
}
