// Stand-in, not vendor code: replaces the QY vendor's QYClientDK wrapper and its native DLL,
// which cannot be had here. Only the members QYSdkImpl calls. The cameras are read from
// cameras.txt (the QY lines) and what the program writes to one is kept in SERIAL.json beside it.
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AlroRo.DeviceSDK.QYDevice
{
    public class QYClientDK
    {
        public delegate int FNetFindDeviceCallback(ref T_RcvMsg ptFindDevice, IntPtr obj);

        public struct T_NetSetup
        {
            public uint uiIPAddress;
        }

        public struct T_RcvMsg
        {
            public T_NetSetup tNetSetup;
            public byte[] ancSerialNum;
            public byte[] ancAppVersion;
        }

        public struct T_DevPlatform
        {
            public byte ucEnable;
            public byte ucWorkMode;
            public byte ucCamidType;
            public byte ucIoEnable;
            public byte ucIoType1;
            public byte ucIoType2;
            public string park_id;
            public string product_key;
            public string product_secret;
            public string device_name;
            public string device_secret;
            public string client_id;
            public string host;
            public UInt16 port;
            public string username;
            public string password;
            public string subtopic;
            public string pubtopic;
            public byte ucHeartEnable;
            public UInt16 uiHeartTime;
            public byte isEditWhite;
            public byte isAloneUpImage;
            public UInt16 upImagePort;
        }

        public struct T_PushCloudParam
        {
            public byte pushtype;
            public byte protype;
            public byte fullpush;
            public byte platepush;
            public string bucketdomain;
            public string accesskeyid;
            public string accesskeysecret;
            public string QiNiuYunBucket;
            public byte[] uaReserved;
        }

        public struct T_ImageCodec
        {
            public byte ucFmt;
            public byte ucQuality;
        }

        public static int Net_Init()
        {
            return 0;
        }

        public static int Net_UNinit()
        {
            return 0;
        }

        /// <summary>
        /// Calls back once per listed QY camera whose address parses, before it returns. The
        /// address is packed in network byte order, with the serial and version NUL-padded.
        /// </summary>
        public static int Net_FindDevice(FNetFindDeviceCallback callback, IntPtr obj)
        {
            foreach (StandInCamera camera in StandInCamera.Load("QY"))
            {
                if (!IPAddress.TryParse(camera.Ip, out IPAddress address))
                    continue;
                T_RcvMsg msg = new T_RcvMsg
                {
                    tNetSetup = new T_NetSetup { uiIPAddress = BitConverter.ToUInt32(address.GetAddressBytes(), 0) },
                    ancSerialNum = Padded(camera.Serial, 32),
                    ancAppVersion = Padded(camera.Version, 32)
                };
                callback(ref msg, obj);
            }
            return 0;
        }

        /// <summary>
        /// Dotted text with the highest byte first.
        /// </summary>
        public static string IntToIp(uint ip)
        {
            return $"{ip >> 24 & 0xff}.{ip >> 16 & 0xff}.{ip >> 8 & 0xff}.{ip & 0xff}";
        }

        /// <summary>
        /// A handle for a listed QY camera's address, -1 for any other.
        /// </summary>
        public static int Net_AddCamera(string ip)
        {
            int handle = StandInCamera.Open("QY", ip);
            return handle != 0 ? handle : -1;
        }

        public static int Net_ConnCamera(int handle, UInt16 port, int timeout)
        {
            return StandInCamera.Opened(handle) != null ? 0 : -1;
        }

        public static int Net_DelCamera(int handle)
        {
            return StandInCamera.Close(handle) ? 0 : -1;
        }

        public static int Net_QueryDevPlatform(int handle, ref T_DevPlatform platform)
        {
            return Query(handle, "platform", ref platform);
        }

        public static int Net_DevPlatform(int handle, ref T_DevPlatform platform)
        {
            return Store(handle, "platform", platform);
        }

        public static int Net_QueryPushCloudParam(int handle, ref T_PushCloudParam param)
        {
            return Query(handle, "push_cloud", ref param);
        }

        public static int Net_PushCloudParam(int handle, ref T_PushCloudParam param)
        {
            return Store(handle, "push_cloud", param);
        }

        public static int Net_QueryImageQualitySetup(int handle, ref T_ImageCodec codec)
        {
            return Query(handle, "image_codec", ref codec);
        }

        public static int Net_ImageQualitySetup(int handle, ref T_ImageCodec codec)
        {
            return Store(handle, "image_codec", codec);
        }

        private static byte[] Padded(string text, int size)
        {
            byte[] bytes = new byte[size];
            byte[] value = Encoding.Default.GetBytes(text);
            Array.Copy(value, bytes, Math.Min(value.Length, size - 1));
            return bytes;
        }

        /// <summary>
        /// Fills value from the camera's file; a block never set keeps the caller's value.
        /// </summary>
        private static int Query<T>(int handle, string key, ref T value)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            if (camera == null)
                return -1;
            JToken stored = camera.ReadState()[key];
            if (stored != null)
                value = stored.ToObject<T>();
            return 0;
        }

        private static int Store<T>(int handle, string key, T value)
        {
            StandInCamera camera = StandInCamera.Opened(handle);
            if (camera == null)
                return -1;
            camera.Store(key, JToken.FromObject(value));
            return 0;
        }
    }
}
