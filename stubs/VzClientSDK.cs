// Stand-in, not vendor code: replaces the ZS vendor's VzClientSDK wrapper and its native DLL,
// which cannot be had here. Only the members ZSSdkImpl calls. The cameras are read from
// cameras.txt (the ZS lines) and what the program writes to one is kept in SERIAL.json beside it.
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AlroRo.DeviceSDK.ZSDevice
{
    public class VzClientSDK
    {
        public delegate void VZLPRC_FIND_DEVICE_CALLBACK_EX(string pStrDevName, string pStrIPAddr, UInt16 usPort1, UInt16 usPort2,
            UInt32 SL, UInt32 SH, string netmask, string gateway, IntPtr pUserData);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MQTT_CONFIG_PARAM
        {
            public int enable;
            public int check_off_line;
            public int heart_interval;
            public int mqtt_type;
            public int timeout;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string server_addr;
            public int server_port;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string server_username;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string server_pwd;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string oss_addr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string oss_bucket;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string oss_download_addr;
            public int oss_id;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string oss_key;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string oss_secret;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string oss_username;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string oss_pwd;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string pic_mode;
            public int bigpic_enable;
            public int smallpic_enable;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string res;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MQTT_TOPIC_ITEM
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string short_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string pub;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string sub;
            public int enable;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MQTT_TOPIC_LIST
        {
            public int item_count;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxTopics)]
            public MQTT_TOPIC_ITEM[] items;
        }

        private const int MaxTopics = 16;

        public static int VzLPRClient_Setup()
        {
            return 0;
        }

        /// <summary>
        /// Calls back once per listed ZS camera before it returns; the serial's two hex words are
        /// its SH and SL.
        /// </summary>
        public static int VZLPRClient_StartFindDeviceEx(VZLPRC_FIND_DEVICE_CALLBACK_EX func, IntPtr pUserData)
        {
            foreach (StandInCamera camera in StandInCamera.Load("ZS"))
            {
                string[] words = camera.Serial.Split('-');
                func(camera.Model, camera.Ip, 80, 8131,
                    uint.Parse(words[1], NumberStyles.HexNumber), uint.Parse(words[0], NumberStyles.HexNumber),
                    "255.255.255.0", "", pUserData);
            }
            return 0;
        }

        public static void VZLPRClient_StopFindDevice()
        {
        }

        /// <summary>
        /// A handle for a listed ZS camera's address, 0 for any other.
        /// </summary>
        public static int VzLPRClient_Open(string pStrIP, UInt16 wPort, string pStrUserName, string pStrPassword)
        {
            return StandInCamera.Open("ZS", pStrIP);
        }

        public static int VzLPRClient_Close(int handle)
        {
            return StandInCamera.Close(handle) ? 0 : -1;
        }

        public static int VzLPRClient_GetRemoteSoftWareVersion(int handle, ref int mainVer, ref int subVer, ref int time, ref int seqVer)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            if (camera == null)
                return -1;
            int[] parts = camera.Version.Split('.').Select(int.Parse).ToArray();
            mainVer = parts[0];
            subVer = parts[1];
            time = parts[2];
            seqVer = parts[3];
            return 0;
        }

        /// <summary>
        /// Answers get_device_info with the listed model; any other request is stored in the
        /// camera's file and answered with state 200.
        /// </summary>
        public static int VzLPRClient_HttpTransSend(int handle, string url, string request, byte[] reply, int replySize, int timeout)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            if (camera == null)
                return -1;
            string answer;
            if (JObject.Parse(request).Value<string>("type") == "get_device_info")
            {
                answer = new JObject { ["body"] = new JObject { ["ext_info"] = new JObject { ["product_ver"] = camera.Model } } }.ToString();
            }
            else
            {
                JArray requests = camera.ReadState()["requests"] as JArray ?? new JArray();
                requests.Add(new JObject { ["url"] = url, ["body"] = JObject.Parse(request) });
                camera.Store("requests", requests);
                answer = "{\"state\":200}";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            Array.Copy(bytes, reply, Math.Min(bytes.Length, replySize));
            return 0;
        }

        /// <summary>
        /// 1214 reads the topic list (at first the listed short names, disabled with empty pub and
        /// sub) and 1216 the MQTT block.
        /// </summary>
        public static int VzLPRClient_GetCameraConfig(int handle, int command, int channel, IntPtr buffer, int size)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            if (camera == null)
                return -1;
            JObject state = camera.ReadState();
            if (command == 1214)
            {
                MQTT_TOPIC_ITEM[] listed = state["topics"]?.ToObject<MQTT_TOPIC_ITEM[]>()
                    ?? camera.Topics.Select(t => new MQTT_TOPIC_ITEM { short_name = t, pub = "", sub = "" }).ToArray();
                MQTT_TOPIC_LIST list = new MQTT_TOPIC_LIST { item_count = listed.Length, items = new MQTT_TOPIC_ITEM[MaxTopics] };
                Array.Copy(listed, list.items, Math.Min(listed.Length, MaxTopics));
                Marshal.StructureToPtr(list, buffer, false);
                return 0;
            }
            if (command == 1216)
            {
                Marshal.StructureToPtr(state["mqtt"]?.ToObject<MQTT_CONFIG_PARAM>() ?? new MQTT_CONFIG_PARAM(), buffer, false);
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// 1215 writes the topic list and 1217 the MQTT block to the camera's file.
        /// </summary>
        public static int VzLPRClient_SetCameraConfig(int handle, int command, int channel, IntPtr buffer, int size)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            if (camera == null)
                return -1;
            if (command == 1215)
            {
                MQTT_TOPIC_LIST list = (MQTT_TOPIC_LIST)Marshal.PtrToStructure(buffer, typeof(MQTT_TOPIC_LIST));
                camera.Store("topics", JArray.FromObject(list.items.Take(list.item_count)));
                return 0;
            }
            if (command == 1217)
            {
                camera.Store("mqtt", JObject.FromObject(Marshal.PtrToStructure(buffer, typeof(MQTT_CONFIG_PARAM))));
                return 0;
            }
            return -1;
        }

        public static int VzLPRClient_SetOutputImageSize(int handle, int size, int quality)
        {
            return Record(handle, "output_image_size", new JArray(size, quality));
        }

        public static int VzLPRClient_RebootDVR(int handle)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            return Record(handle, "reboots", (camera?.ReadState().Value<int?>("reboots") ?? 0) + 1);
        }

        /// <summary>
        /// The vendor's AES key is not known here: the text is only Base64-encoded. The native
        /// buffer is the builder's capacity as the marshaller hands it over, so what does not fit
        /// in it or in size is lost here, where the native library would write past it.
        /// </summary>
        public static int EncryptAesB64UserInfo(string text, StringBuilder output, int size)
        {
            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
            output.Append(encoded, 0, Math.Min(encoded.Length, Math.Min(size, output.Capacity)));
            return 0;
        }

        private static int Record(int handle, string key, JToken value)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            if (camera == null)
                return -1;
            camera.Store(key, value);
            return 0;
        }
    }
}
