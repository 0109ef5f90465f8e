/*
 * Loads config.json from the executable's folder on first use of any accessor and exposes its
 * blocks as static properties, with topics looked up by short name. Nothing is read before that
 * first access, so a missing or malformed file only shows up as an exception there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlroRo.DeviceSDK;
using Newtonsoft.Json;

namespace AlroRo
{
    /// <summary>
    /// Settings read once from config.json beside the executable: the MQTT switches, the cloud
    /// storage block, the topics by short name and the broker data handed to every camera.
    /// </summary>
    public static class ConfigHelp
    {
        /// <summary>
        /// The path is resolved against the base directory rather than the current folder, so the
        /// file is found however the program is started; Lazy runs the read once even if several
        /// threads touch a property first.
        /// </summary>
        private static readonly Lazy<Settings> settings = new Lazy<Settings>(() =>
            JsonConvert.DeserializeObject<Settings>(
                File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json"))));

        public static MqttSettings Mqtt => settings.Value.Mqtt;

        public static OssSettings Oss => settings.Value.Oss;

        public static MqttConfigDada MqttConfigDada => settings.Value.MqttConfigDada;

        /// <summary>
        /// 按短名称取配置文件中的主题，没有则返回 null
        /// </summary>
        public static TopicSettings GetTopicByShortName(string shortName)
        {
            // A missing Topics array gives null rather than throwing; with duplicate short names
            // the first in file order wins, and the match is case-sensitive.
            return settings.Value.Topics?.FirstOrDefault(t => t.ShortName == shortName);
        }

        private class Settings
        {
            public MqttSettings Mqtt { get; set; }
            public OssSettings Oss { get; set; }
            public List<TopicSettings> Topics { get; set; }
            public MqttConfigDada MqttConfigDada { get; set; }
        }
    }

    public class MqttSettings
    {
        public bool Enable { get; set; }
        public bool CheckOffline { get; set; }
        public int HeartInterval { get; set; }
        public int Timeout { get; set; }
    }

    public class OssSettings
    {
        public string OssAddress { get; set; }
        public string OssBucket { get; set; }
        public string OssAccessKey { get; set; }
        public string OssSecretKey { get; set; }
        public string OssDownloadAddress { get; set; }
        public int OssId { get; set; }
        public string PicMode { get; set; }
        public bool BigPicEnable { get; set; }
        public bool SmallPicEnable { get; set; }
        public string Res { get; set; }
    }

    public class TopicSettings
    {
        public string ShortName { get; set; }
        public string Pub { get; set; }
        public string Sub { get; set; }
        public bool Enable { get; set; }
    }
}
