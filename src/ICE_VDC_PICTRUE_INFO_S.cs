/*
 * Holds picture info for native marshalling: both strings are inline fixed buffers of 128 and 404
 * characters, with a raw pointer between them.
 */
using System;
using System.Runtime.InteropServices;

namespace AlroRo
{
    public struct ICE_VDC_PICTRUE_INFO_S
    {
        /* jpg图片文件名 */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public String cFileName;
        /* 用户自定义数据指针 */
        public IntPtr pstVbrResult;
        /* 用户自定义数据 */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 404)]
        public String data;
    }
}
