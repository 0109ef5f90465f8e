/*
 * Checks helpers that need no camera: DeviceTypeEnum conversions, HttpHelper.PostJson against a
 * local HttpListener, HttpConfigGenerator's JSON, CameraConfigModifierXmlDoc's edits to an XLT
 * parameter document, the HX code lookups, and LoadingForm's progress and closing. Each test
 * builds its input inline and compares the output with literal values. The only shared pieces are
 * the XML helpers and FreePort.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using AlroRo.DeviceSDK;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlroRo.Tests
{
    /// <summary>
    /// The first commit's rules that need no new code: enum helpers, the HTTP helpers, the XLT
    /// document editor, the HX code tables and the progress form.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void DeviceTypeNamesValuesAndDescriptionsConvert()
        {
            // Name lookup ignores case, so xlt gives XLT.
            Assert.Equal(DeviceTypeEnum.XLT, DeviceTypeEnumHelper.GetEnumFromString("xlt"));
            // Blank input returns the default passed in.
            Assert.Equal(DeviceTypeEnum.QY, DeviceTypeEnumHelper.GetEnumFromString(" ", DeviceTypeEnum.QY));
            // An unknown name falls back to ZS when no default is given.
            Assert.Equal(DeviceTypeEnum.ZS, DeviceTypeEnumHelper.GetEnumFromString("nobody"));
            Assert.Equal(DeviceTypeEnum.HX, DeviceTypeEnumHelper.GetEnumByValue(2));
            // Values outside 1 to 6 throw rather than fall back.
            Assert.Throws<ArgumentOutOfRangeException>(() => DeviceTypeEnumHelper.GetEnumByValue(7));
            Assert.Equal("信路通", DeviceTypeEnumHelper.GetDescription(DeviceTypeEnum.XLT));
            // Keys are the descriptions in declaration order and values run 1 to 6, which matches
            // HX being 2.
            Assert.Equal(new[] { "臻识", "华夏", "芊熠", "信路通", "视捷", "千里马" }, DeviceTypeEnumHelper.GetAllEnumValues().Keys);
            Assert.Equal(Enumerable.Range(1, 6), DeviceTypeEnumHelper.GetAllEnumValues().Values);
        }

        [Fact]
        public void PostJsonAnswersTheBodyAndThrowsOnAFailedStatus()
        {
            int port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // The server answers exactly two requests, first with 200 and then with 500. Each
                // reply echoes the request's content type and body, so the client's headers can be
                // checked.
                Task server = Task.Run(() =>
                {
                    foreach (int status in new[] { 200, 500 })
                    {
                        HttpListenerContext context = listener.GetContext();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        context.Response.StatusCode = status;
                        byte[] reply = Encoding.UTF8.GetBytes(context.Request.ContentType + " " + body);
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                });

                var http = new HttpHelper();
                // PostJson sends the body as application/json with a UTF-8 charset and returns the
                // response body on success.
                Assert.Equal("application/json; charset=utf-8 {\"a\":1}", http.PostJson($"http://127.0.0.1:{port}/", "{\"a\":1}"));
                // On the 500 reply it throws, with a message that starts with the fixed prefix.
                Exception e = Assert.ThrowsAny<Exception>(() => http.PostJson($"http://127.0.0.1:{port}/", "{}"));
                Assert.StartsWith("POST请求失败: ", e.Message);
                // Waiting here makes sure both requests were served before the listener is
                // disposed.
                server.Wait();
            }
        }

        [Fact]
        public void HttpConfigPointsThePushAtTheDomainWithEveryChannelOff()
        {
            JObject config = JObject.Parse(HttpConfigGenerator.getHttpConfig("BUS_SCHEME_REQUEST", "cloud.local"));
            Assert.Equal(("set_http_cfg", "BUS_SCHEME_REQUEST"), ((string)config["type"], (string)config["module"]));
            // hostname is Base64 of the domain's bytes in Encoding.Default, and the port is 80.
            Assert.Equal("cloud.local", Encoding.Default.GetString(Convert.FromBase64String((string)config["body"]["centerserver"]["hostname"])));
            Assert.Equal(80, (int)config["body"]["centerserver"]["port"]);
            // Every listed push channel must be switched off.
            Assert.All(new[] { "cs_dev_reg", "cs_alarm_plate", "cs_quick_result", "cs_alarm_gioin", "cs_serial", "cs_gate", "proxy_http" },
                channel => Assert.Equal(0, (int)config["body"][channel]["enable"]));
        }

        /// <summary>
        /// CloudSpace holds an MQTT section, which holds an OSS section, and every value starts
        /// empty or 0.
        /// </summary>
        private const string CameraDocument =
            "<HvParam><SECTION name='CloudSpace'><KEY name='ProtocolType'><VALUE type='INT'>0</VALUE></KEY>" +
            "<KEY name='IsOpenCloudSpace'><VALUE>0</VALUE></KEY><SECTION name='MQTT'>" +
            "<KEY name='MQTTAddr'><VALUE /></KEY><KEY name='MQTTPort'><VALUE>0</VALUE></KEY><KEY name='MQTTUser'><VALUE /></KEY>" +
            "<KEY name='SubscribeTopic'><VALUE /></KEY><SECTION name='OSS'><KEY name='Endpoint'><VALUE /></KEY>" +
            "<KEY name='Dir'><VALUE /></KEY></SECTION></SECTION></SECTION></HvParam>";

        private static System.Xml.XmlDocument XDoc(string xml)
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>
        /// Returns the text of the first KEY with that name, and throws if no such key exists.
        /// </summary>
        private static string Value(string xml, string key) => XDoc(xml).SelectSingleNode($"//KEY[@name='{key}']/VALUE").InnerText;

        [Fact]
        public void UpdateAllConfigurationsFillsCloudSpaceMqttAndOss()
        {
            // The password, 30 and up/1 are not among the checked keys. SubscribeTopic takes the
            // last argument, cmd/1, and IsOpenCloudSpace becomes 1 although no argument gives it.
            string xml = new CameraConfigModifierXmlDoc(CameraDocument).UpdateAllConfigurations(3, "10.1.1.1", 1883, "u", "p", 30, "up/1", "cmd/1");
            Assert.Equal(new[] { "3", "1", "10.1.1.1", "1883", "u", "cmd/1", ConfigHelp.Oss.OssAddress, "landeza-img" },
                new[] { "ProtocolType", "IsOpenCloudSpace", "MQTTAddr", "MQTTPort", "MQTTUser", "SubscribeTopic", "Endpoint", "Dir" }.Select(k => Value(xml, k)));

            string other = "<HvParam><SECTION name='Other'><KEY name='MQTTAddr'><VALUE>x</VALUE></KEY></SECTION></HvParam>";
            // A document without a CloudSpace section comes back unchanged except for
            // serialization. That is why it is compared with the parsed OuterXml, where single
            // quotes become double, instead of the input string.
            Assert.Equal(XDoc(other).OuterXml, new CameraConfigModifierXmlDoc(other).UpdateAllConfigurations(3, "a", 1, "u", "p", 30, "x", "y"));
            // Text that does not parse gives null instead of an exception.
            Assert.Null(new CameraConfigModifierXmlDoc("not xml").UpdateAllConfigurations(3, "a", 1, "u", "p", 30, "x", "y"));
        }

        [Fact]
        public void SingleUpdatesChangeTheTextALaterUpdateStartsFrom()
        {
            // UpdateAllConfigurations fills only the first CloudSpace and MQTT sections, which
            // hold none of these keys; the single updates reach the keys of the second ones.
            var modifier = new CameraConfigModifierXmlDoc(
                "<HvParam><SECTION name='CloudSpace'><SECTION name='MQTT' /></SECTION><SECTION name='CloudSpace'>" +
                "<KEY name='ProtocolType'><VALUE>0</VALUE></KEY><SECTION name='MQTT'><KEY name='MQTTAddr'><VALUE /></KEY>" +
                "<KEY name='MQTTPort'><VALUE>0</VALUE></KEY></SECTION></SECTION></HvParam>");
            modifier.UpdateProtocolType(7);
            modifier.UpdateMQTTAddress("10.2.2.2");
            modifier.UpdateMQTTPort(8883);
            string xml = modifier.UpdateAllConfigurations(3, "10.3.3.3", 1, "u", "p", 30, "x", "y");
            Assert.Equal(("7", "10.2.2.2", "8883"), (Value(xml, "ProtocolType"), Value(xml, "MQTTAddr"), Value(xml, "MQTTPort")));
        }

        [Fact]
        public void HxCodesGiveTheirTextsAndFallBacks()
        {
            // Police and military plates each count on their own, but the police flag combined
            // with ICE_PLATE_WUJING does not.
            Assert.True(HxClientSdk.GetIsPolice(HxClientSdk.ICE_PLATE_POL));
            Assert.True(HxClientSdk.GetIsPolice(HxClientSdk.ICE_PLATE_MILITARY));
            Assert.False(HxClientSdk.GetIsPolice(HxClientSdk.ICE_PLATE_POL | HxClientSdk.ICE_PLATE_WUJING));
            // Known codes map to their text. Colour 11 and type 0 fall outside the tables and give
            // the fallback text.
            Assert.Equal(("红色", "黑色", "未知"), (HxClientSdk.VehicleColor(1), HxClientSdk.VehicleColor(7), HxClientSdk.VehicleColor(11)));
            Assert.Equal(("面包车", "非机动车", "未知"), (HxClientSdk.VehicleType(2), HxClientSdk.VehicleType(6), HxClientSdk.VehicleType(0)));
        }

        [Fact]
        public void LoadingFormShowsTheCurrentItemsShare()
        {
            using (var form = new LoadingForm(new[] { "a", "b", "c", "d" }))
            {
                // b is the second of four items, so the bar shows (1 + 1) / 4 = 50 percent. x is
                // not in the list and changes neither bar nor label.
                form.CurrentProcessItem = "b";
                form.CurrentProcessItem = "x";
                Assert.Equal(50, ((ProgressBar)form.Controls["progressBar"]).Value);
                Assert.Equal("正在配置相机：b", form.Controls["statusLabel"].Text);
            }
        }

        [Fact]
        public void LoadingFormClosesAtOnceWithoutFailuresAndAfterItsTimerWithThem()
        {
            // The first pass has no failures; the second has b and d failing.
            foreach (string[] failed in new[] { null, new[] { "b", "d" } })
            {
                string lastText = null;
                var form = new LoadingForm(new[] { "a", "b", "c", "d" });
                // Records the text of the form's last control at the moment completion finishes.
                form.OnCompleteCallback = () => lastText = form.Controls.Cast<Control>().Last().Text;
                // Completion starts only once the form is shown, so Application.Run below blocks
                // until the form closes itself.
                form.Shown += (s, e) => form.CompleteLoading(failed);
                var clock = Stopwatch.StartNew();
                Application.Run(form);
                if (failed == null)
                {
                    Assert.Equal("a", lastText);
                    // Without failures the form closes in under 2.5 seconds.
                    Assert.True(clock.ElapsedMilliseconds < 2500);
                }
                else
                {
                    Assert.Equal("以下项处理失败: b, d", lastText);
                    // With failures the form lists them, joined by commas, and stays open at least
                    // 2.5 seconds before closing.
                    Assert.True(clock.ElapsedMilliseconds >= 2500);
                }
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port. The listener is stopped right after reading
            // it, so HttpListener can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
