namespace AlroRo.VzR
{
    /// <summary>
    /// Contents of server_conf.json in an R camera's package; the field names are the file's keys.
    /// </summary>
    public class ServerConfig
    {
        public string cloud_ip { get; set; }
        public string server_ip { get; set; }
        public int server_port { get; set; }
        public string mqtt_user_name { get; set; }
        public string mqtt_password { get; set; }
        public int send_big_image { get; set; }
        public int send_small_image { get; set; }
        public int open_offline { get; set; }
    }
}
