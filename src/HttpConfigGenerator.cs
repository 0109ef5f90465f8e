/*
 * Builds one fixed camera HTTP-configuration command as a JSON string: getHttpConfig fills a Root
 * object graph whose nested classes mirror the JSON layout, and Json.NET serializes it. Only
 * module and the encoded cloud host change between calls, and every other value is a literal. The
 * property names are the wire keys, which is why they are in snake_case, and renaming one changes
 * the JSON that is sent.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
namespace AlroRo
{
    /// <summary>
    /// Holds no state, so each call builds and serializes a new object graph.
    /// </summary>
    public class HttpConfigGenerator
    {
        /// <summary>
        /// Builds the set_http_cfg JSON for one camera module, pointing its HTTP push at cloudDomain
        /// on port 80 with SSL off and every push channel disabled.
        /// </summary>
        public static string getHttpConfig(string module, string cloudDomain)
        {
            // Every nested object and list is created here, so no section serializes as null. The
            // host is the only derived value: it is sent as the Base64 of its Encoding.Default
            // bytes, so "abc" (bytes 61 62 63) becomes "YWJj". Encoding.Default follows the
            // runtime and system code page, so a non-ASCII domain can yield different bytes on
            // different machines. A null cloudDomain makes GetBytes throw. The uri literals, by
            // contrast, are copied into the JSON unchanged.
            var root = new Root()
            {
                type = "set_http_cfg",
                module = module,
                scheme_id = 0,
                scheme_type = "http",
                body = new Body()
                {
                    centerserver = new Centerserver()
                    {
                        hostname = System.Convert.ToBase64String(Encoding.Default.GetBytes(cloudDomain)),
                        port = 80,
                        enable_ssl = 0,
                        ssl_port = 443,
                        http_timeout = 5
                    },
                    cs_dev_reg = new CsDevReg()
                    {
                        enable = 0,
                        uri = "L2RldmljZW1hbmFnZW1lbnQvcGhwL3JlY2VpdmVkZXZpY2VpbmZvLnBocA==",
                        resend_delay_time = 1
                    },
                    cs_alarm_plate = new CsAlarmPlate()
                    {
                        clear_offline = 0,
                        enable = 0,
                        retransmission = 0,
                        uri = "L2NhbWVyYS9wbGF0ZVJlc3VsdA==",
                        plate_rlt_level = 0,
                        big_img = 1,
                        small_img = 0
                    },
                    cs_quick_result = new CsQuickResult()
                    {
                        enable = 0,
                        uri = "L2RldmljZW1hbmFnZW1lbnQvcGhwL3F1aWNrcGxhdGVyZXN1bHQucGhw"
                    },
                    cs_alarm_gioin = new CsAlarmGioin()
                    {
                        enable = 0,
                        uri = "L2NhbWVyYS9naW9Jbg=="
                    },
                    cs_serial = new CsSerial()
                    {
                        enable = 0,
                        uri = "Lw=="
                    },
                    cs_gate = new CsGate()
                    {
                        enable = 0,
                        uri = "Lw=="
                    },
                    http_ip_ext = new HttpIpExt()
                    {
                        IpExt = new List<string> { }
                    },
                    ssl_ca = new SslCa() { ca_enable = 0 },
                    offline_status = 1,
                    serv_poll_status = 1,
                    repush_nums = 0,
                    proxy_http = new ProxyHttp()
                    {
                        enable = 0,
                        uri = "L2RldmljZW1hbmFnZW1lbnQvcGhwL3BsYXRlcmVzdWx0LnBocA==",
                        big_img = 0,
                        small_img = 0
                    }
                }
            };
            // With default settings the output has no indentation, keys use the exact C# property
            // names, and a null module is written as JSON null rather than left out.
            return JsonConvert.SerializeObject(root);
        }
    }

    /// <summary>
    /// The top-level JSON object: its five properties become the five top-level keys, and body is
    /// nested beneath them.
    /// </summary>
    public  class Root
    {
        public  string type { get; set; }
        public string module { get; set; }
        public int scheme_id { get; set; }
        public string scheme_type { get; set; }
        public Body body { get; set; }
    }

    /// <summary>
    /// Each reference property becomes a nested JSON object under its own name, and the three int
    /// properties stay plain numbers at this level.
    /// </summary>
    public class Body
    {
        public Centerserver centerserver { get; set; }
        public CsDevReg cs_dev_reg { get; set; }
        public CsAlarmPlate cs_alarm_plate { get; set; }
        public CsQuickResult cs_quick_result { get; set; }
        public CsAlarmGioin cs_alarm_gioin { get; set; }
        public CsSerial cs_serial { get; set; }
        public CsGate cs_gate { get; set; }
        public HttpIpExt http_ip_ext { get; set; }
        public SslCa ssl_ca { get; set; }
        /// <summary>
        /// Flags here and in the section classes are int, so they serialize as 0 or 1; changing one
        /// to bool would emit true/false instead.
        /// </summary>
        public int offline_status { get; set; }
        public int serv_poll_status { get; set; }
        public int repush_nums { get; set; }
        public ProxyHttp proxy_http { get; set; }
    }

    public  class Centerserver
    {
        /// <summary>
        /// Holds Base64 text rather than a raw domain, so any code that assigns it must encode the
        /// domain first, as getHttpConfig does.
        /// </summary>
        public string hostname { get; set; }
        public int port { get; set; }
        public int enable_ssl { get; set; }
        public int ssl_port { get; set; }
        public int http_timeout { get; set; }
    }

    public  class CsDevReg
    {
        public int enable { get; set; }
        public string uri { get; set; }
        public int resend_delay_time { get; set; }
    }

    public  class CsAlarmPlate
    {
        public int clear_offline { get; set; }
        public int enable { get; set; }
        public int retransmission { get; set; }
        public string uri { get; set; }
        public int plate_rlt_level { get; set; }
        public int big_img { get; set; }
        public int small_img { get; set; }
    }

    public  class CsQuickResult
    {
        public int enable { get; set; }
        public string uri { get; set; }
    }

    public  class CsAlarmGioin
    {
        public int enable { get; set; }
        public string uri { get; set; }
    }

    public  class CsSerial
    {
        public int enable { get; set; }
        public string uri { get; set; }
    }

    public  class CsGate
    {
        public int enable { get; set; }
        public string uri { get; set; }
    }

    public  class HttpIpExt
    {
        /// <summary>
        /// Unlike its neighbours this name is PascalCase, so the JSON key is "IpExt". An empty list
        /// serializes as [] and is not omitted.
        /// </summary>
        public List<string> IpExt { get; set; }
    }

    public  class SslCa
    {
        public int ca_enable { get; set; }
    }

    public  class ProxyHttp
    {
        public int enable { get; set; }
        public string uri { get; set; }
        public int big_img { get; set; }
        public int small_img { get; set; }
    }
}
