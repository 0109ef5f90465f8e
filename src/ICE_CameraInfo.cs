using System;
using System.Runtime.InteropServices;

namespace AlroRo
{
    /// <summary>
    /// Filled by ICE_IPCSDK_GetCameraInfo. The string is held inline, so the native side writes
    /// straight into it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ICE_CameraInfo
    {
        /* 软件版本 */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szAppTime;
    }
}
