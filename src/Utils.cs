namespace AlroRo
{
    /// <summary>
    /// Small text and number helpers shared by the device handles.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// True only for four dot-separated numbers from 0 to 255, for example 192.168.1.10.
        /// </summary>
        public static bool IsIPv4(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip))
                return false;

            string[] parts = ip.Split('.');
            if (parts.Length != 4)
                return false;

            foreach (string part in parts)
            {
                if (part.Length == 0 || part.Length > 3)
                    return false;
                foreach (char c in part)
                {
                    if (c < '0' || c > '9')
                        return false;
                }
                if (int.Parse(part) > 255)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 截取字符串，最多保留 maxLength 个字符
        /// </summary>
        public static string TruncateString(string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
                return value;
            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// 反转字节序，0x0A0B0C0D 变为 0x0D0C0B0A
        /// </summary>
        public static uint Reverse_uint(uint value)
        {
            return (value & 0x000000FFu) << 24 | (value & 0x0000FF00u) << 8 |
                   (value & 0x00FF0000u) >> 8 | (value & 0xFF000000u) >> 24;
        }

        /// <summary>
        /// Eight upper-case hex digits, zero-padded: 0x1A2B gives 00001A2B.
        /// </summary>
        public static string Int32ToHexString(uint value)
        {
            return value.ToString("X8");
        }
    }
}
