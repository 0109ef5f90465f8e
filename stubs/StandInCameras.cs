// Stand-in, not vendor code: the camera list shared by the C# stand-ins of the vendors' SDKs
// (VzClientSDK, QYClientDK). The cameras themselves are devices and cannot be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AlroRo
{
    /// <summary>
    /// One line of cameras.txt: VENDOR SERIAL IP VERSION MODEL [TOPICS].
    /// </summary>
    internal class StandInCamera
    {
        public string Vendor;
        public string Serial;
        public string Ip;
        public string Version;
        public string Model;
        public string[] Topics = new string[0];

        private static readonly Dictionary<int, StandInCamera> opened = new Dictionary<int, StandInCamera>();
        private static int lastHandle;

        /// <summary>
        /// The folder named by CAMERA_STANDIN_DIR, else the current folder.
        /// </summary>
        public static string Folder =>
            Environment.GetEnvironmentVariable("CAMERA_STANDIN_DIR") ?? Directory.GetCurrentDirectory();

        /// <summary>
        /// The listed cameras of one vendor, in the order of the file; none when there is no list.
        /// </summary>
        public static List<StandInCamera> Load(string vendor)
        {
            string path = Path.Combine(Folder, "cameras.txt");
            if (!File.Exists(path))
                return new List<StandInCamera>();

            return File.ReadAllLines(path)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length >= 5 && f[0] == vendor)
                .Select(f => new StandInCamera
                {
                    Vendor = f[0],
                    Serial = f[1],
                    Ip = f[2],
                    Version = f[3],
                    Model = f[4],
                    Topics = f.Length > 5 ? f[5].Split(',') : new string[0]
                })
                .ToList();
        }

        /// <summary>
        /// A handle for the vendor's camera listed at ip, 0 when none is listed.
        /// </summary>
        public static int Open(string vendor, string ip)
        {
            StandInCamera camera = Load(vendor).FirstOrDefault(c => c.Ip == ip);
            if (camera == null)
                return 0;
            lock (opened)
            {
                opened[++lastHandle] = camera;
                return lastHandle;
            }
        }

        /// <summary>
        /// The camera an open handle stands for, null for any other handle.
        /// </summary>
        public static StandInCamera Opened(int handle)
        {
            lock (opened)
            {
                return opened.TryGetValue(handle, out StandInCamera camera) ? camera : null;
            }
        }

        public static bool Close(int handle)
        {
            lock (opened)
            {
                return opened.Remove(handle);
            }
        }

        /// <summary>
        /// What the program has written to this camera, kept in SERIAL.json; empty at first.
        /// </summary>
        public JObject ReadState()
        {
            string path = StatePath;
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        public void WriteState(JObject state)
        {
            File.WriteAllText(StatePath, state.ToString());
        }

        /// <summary>
        /// Keeps one value under key in the camera's file.
        /// </summary>
        public void Store(string key, JToken value)
        {
            JObject state = ReadState();
            state[key] = value;
            WriteState(state);
        }

        private string StatePath => Path.Combine(Folder, Serial + ".json");
    }
}
