/*
 * Declares managed entry points into two native libraries, HvDevice.dll and HvDeviceVideo.dll,
 * plus one address-formatting helper. Discovery runs without a device handle, through
 * HVAPI_SearchDeviceEx or through HVAPI_SearchDeviceCount followed by the per-index queries.
 * HVAPI_OpenEx yields the IntPtr that the per-device calls take as hHandle, and HVAPI_CloseEx
 * takes the same handle. The video functions use a separate nint player handle from open_player.
 * Every call uses the cdecl convention, so each signature must match the native one exactly or the
 * stack and buffers are corrupted.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace AlroRo.DeviceSDK
{
    /// <summary>
    /// The DLL paths are relative, so each library must be found as XltLPRSDK\HvDevice.dll or
    /// XltLPRSDK\HvDeviceVideo.dll from the process's library search locations.
    /// </summary>
    class XltLPRSDK
    {
        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the code access security stack walk on each call
        /// where that check applies. No length goes with the bytes, so the native side must find
        /// the end of the document on its own.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetParamEx(IntPtr hHandle, byte[] XMLDoc);

        /// <summary>
        /// The caller allocates szParamDoc with nBufLen bytes, and the number of bytes actually
        /// written comes back through pnRetLen.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetParamEx(IntPtr hHandle, byte[] szParamDoc, int nBufLen, out int pnRetLen);
        
        /// <summary>
        /// [In, Out] copies the native results back into the caller's array, and pnDevCount is
        /// passed by reference so the native side can both read it and update it.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern int HVAPI_SearchDeviceEx([In, Out]CDevBasicInfo[] rgDevInfo, ref int pnDevCount);

        /// <summary>
        /// Field order, the ANSI charset and every SizeConst must match the native struct, because
        /// each element is copied as one fixed block: 3 fields of 64 bytes plus 15 of 128 bytes
        /// give 2112 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct CDevBasicInfo
        {
            /// <summary>
            /// ByValTStr embeds a fixed inline character array, so a value longer than SizeConst
            /// minus one is cut off to leave room for the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szIP;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szGateway;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szMac;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szModelVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szSN;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szWorkMode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szDevType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szDevVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szMode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szRemark;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szBackupVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szFPGAVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szKernelVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szUbootVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szUBLVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szFirmwareVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szNetPackageVersion;
        };

        /// <summary>
        /// The count is written back through the ref parameter.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int HVAPI_SearchDeviceCount(ref int pdwDeviceCount);

        /// <summary>
        /// The address values come back as raw integers through ref parameters; IntToIp below turns
        /// such a uint into dotted text. This declaration returns uint, while most of the others
        /// return int.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern uint HVAPI_GetDeviceAddr(int dwIndex,ref ulong dw64MacAddr,
            ref uint dwIP, ref uint dwMask,ref uint dwGateWay);   
        
        /// <summary>
        /// The marshaler allocates the native buffer from the StringBuilder's capacity, so that
        /// capacity should be at least iBufLen.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int HVAPI_GetDeviceInfoEx(int dwIndex, StringBuilder lpExtInfo, int iBufLen);
        
        /// <summary>
        /// With no CharSet set, both strings are marshaled as ANSI. The returned handle is the
        /// hHandle for the later per-device calls.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr HVAPI_OpenEx(string szIp, string szApiVer);

        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int HVAPI_CloseEx(IntPtr hHandle);

        /// <summary>
        /// pFunc is a raw function pointer. If it comes from a delegate, that delegate must stay
        /// referenced for as long as the native side may call it, or the garbage collector can
        /// reclaim it. The begin and end times are 64-bit millisecond values.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int HVAPI_StartRecvResult(IntPtr hHandle, IntPtr pFunc, IntPtr pUserData,
            int iVideoID, ulong dw64BeginTimeMS, ulong dw64EndTimeMS, uint dwStartIndex, uint dwRecvFlag);

        /// <summary>
        /// Takes the same kind of function pointer and user data as HVAPI_StartRecvResult.
        /// szConnCmd is a raw pointer, so the caller owns any memory behind it.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int HVAPI_SetCallBackEx(IntPtr hHandle, IntPtr pFunc, IntPtr pUserData,
            int iVideoID, int iCallBackType, IntPtr szConnCmd);
    
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int HVAPI_StopRecvResult(IntPtr hHandle);

        /// <summary>
        /// The status is returned through the out parameter, separately from the int result code.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int HVAPI_GetConnStatusEx(IntPtr hHandle, uint nStreamType, out uint pdwConnStatus);

        /// <summary>
        /// The caller supplies pbBitmapData, and pnBitmapDataLen is passed by reference so the
        /// native side can read the buffer size and report the length it used.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPIUTILS_SmallImageToBitmapEx(IntPtr pbSmallImageData,  int nSmallImageWidth, int nSmallImageHeight, byte[] pbBitmapData, ref int pnBitmapDataLen);

        /// <summary>
        /// Both the input and output are byte buffers, so the caller handles text encoding and
        /// sizes the output to iPlateInfoBufLen.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPIUTILS_ParsePlateXmlStringEx(byte[] pszXmlPlateInfo, byte[] pszPlateInfoBuf, int iPlateInfoBufLen);

        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_TriggerSignal(IntPtr hHandle, int iVideoID);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_TriggerDropSignal(IntPtr hHandle);
    
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SoftTriggerCapture(IntPtr hHandle);
    
        /// <summary>
        /// pImageBuff is a caller buffer of iBuffLen bytes. The image length, timestamp, width and
        /// height all come back through the ref parameters.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetCaptureImageEx(IntPtr hHandle,int nTimeM, byte[] pImageBuff, int iBuffLen,
            ref int iImageLen, ref ulong dwTime, ref int dwImageWidth, ref int dwImageHeigh);
        
        /// <summary>
        /// The date and time are passed as separate integer components, not as one timestamp.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetTime(IntPtr hHandle, int nYear, int nMon, int nDay, int nHour, 
            int nMin, int nSec, int nMSec);
        
        /// <summary>
        /// A bool parameter is marshaled by default as a 4-byte Win32 BOOL, so the native parameter
        /// must be of that width.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetOSDEnable(IntPtr hHandle, int nStreamId, bool fOSDEnable);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetOSDFont(IntPtr hHandle, int nStreamId, int nFontSize,
            int nColorR, int nColorG,int nColorB);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetOSDPos(IntPtr hHandle, int nStreamId, int nPosX, int nPosY);
        
        /// <summary>
        /// The text is marshaled as an ANSI string, so characters outside the current code page may
        /// not arrive intact.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetOSDText(IntPtr hHandle, int nStreamId, string szText);

        /// <summary>
        /// The Get* LCD calls return their value through a ref int, and the matching Set* calls
        /// take it by value.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetLCDDormancy(IntPtr hHandle, ref int iDormancy);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetLCDDormancy(IntPtr hHandle, int iDormancy);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetLCDBrightness(IntPtr hHandle, ref int iBrightness);

        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SetLCDBrightness(IntPtr hHandle, int iBrightness);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetLCDStatus(IntPtr hHandle, ref int iLCDStauts);
        
        /// <summary>
        /// The command bytes travel with an explicit length. The reply goes into szRetBuf, and
        /// pnRetLen is passed by reference to carry the buffer size and the reply length.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_ExecJsonCmd(IntPtr hHandle, byte[] szJsonCmd, 
            int nJsonLen, byte[] szRetBuf, ref int pnRetLen);
        
        /// <summary>
        /// Each serial call names its port by nChannel, the same value used in HVAPI_OpenSerial,
        /// HVAPI_SendSerialData and HVAPI_CloseSerial.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_ConfigSerial(IntPtr hHandle, int nChannel, int ibaudRate,
            int iParity, int iStop, int iDatabits);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_OpenSerial(IntPtr hHandle, int nChannel);
        
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_CloseSerial(IntPtr hHandle, int nChannel);
        
        /// <summary>
        /// uDataSize tells the native side how many bytes of bData to send.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_SendSerialData(IntPtr hHandle, int nChannel, byte[] bData, int uDataSize);

        /// <summary>
        /// Like HVAPI_SetOSDEnable, the bool is marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_EnableFleeMode(IntPtr hHandle, bool fOn);
        
        /// <summary>
        /// 获取开关量输入电平值 
        /// </summary>
        /// <param name="nInID">开关量输入编号，从 0 开始</param>
        /// <returns>返回0：低电平，返回1：高电平</returns>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetIOCurrentValue(IntPtr hHandle, int nInID, ref int nValue);

        /// <summary>
        /// 删除权限车牌名单列表中指定的车牌
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_DeletePlateList(IntPtr hHandle, byte[] pchPlateNo);

        /// <summary>
        /// Takes only the handle, unlike HVAPI_DeletePlateList, which takes one plate's bytes.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_DeleteAllPlateList(IntPtr hHandle);

        /// <param name="szWhiteList">长度为 16*1000 约16k字节</param>
        /// <param name="uWhiteListSize">至少16,000</param>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_InportNameList(IntPtr hHandle, byte[] szWhiteList, 
            int uWhiteListSize, byte[] szBlackList, int uBlackListSize);

        /// <summary>
        /// Every buffer and size here is a raw IntPtr, so nothing is marshaled automatically; the
        /// caller must set up, read and free whatever memory these pointers refer to.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetNameList(IntPtr hHandle, IntPtr szWhiteList, 
            IntPtr uWhiteListSize, IntPtr szBlackList, IntPtr uBlackListSize);

        /// <summary>
        /// The list is passed as raw bytes with an explicit length, the same shape
        /// HVAPI_DelNameList uses.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_AddNameList(IntPtr hHandle, byte[] szWhiteList, int uWhiteListSize);

        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_DelNameList(IntPtr hHandle, byte[] szWhiteList, int uWhiteListSize);

        /// <summary>
        /// The plate goes in as bytes with a length. The result is written to unmanaged memory at
        /// ptrAvailablePeriod, which the caller allocates with uAvailablePeriodSize bytes and frees
        /// afterwards.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPI_GetNameListAvailablePeriod(IntPtr hHandle, byte[] szPlate, int uPlateSize,
            IntPtr ptrAvailablePeriod, int uAvailablePeriodSize);

        /// <summary>
        /// With [Out], the StringBuilder is only copied back from native memory, not sent in, and
        /// its capacity should cover iRetInfoBufLen.
        /// </summary>
        [DllImport("XltLPRSDK\\HvDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int HVAPIUTILS_GetRecordInfoFromAppenedStringEx(string szAppened,
            string szInfoName, [Out] StringBuilder szRetInfo, int iRetInfoBufLen);

        /// <summary>
        /// This comes from the separate HvDeviceVideo.dll. AnsiBStr sends the url as a
        /// length-prefixed ANSI BSTR, and the returned nint is the player handle for play_player
        /// and close_player.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("XltLPRSDK\\HvDeviceVideo.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern nint open_player([MarshalAs(UnmanagedType.AnsiBStr)] string url);

        /// <summary>
        /// hwnd is passed as a native-sized integer together with the player handle from
        /// open_player.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("XltLPRSDK\\HvDeviceVideo.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int play_player(nint handle, nint hwnd);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("XltLPRSDK\\HvDeviceVideo.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int close_player(nint handle);

        public static String IntToIp(uint ipInt) {
            StringBuilder sb = new StringBuilder();
            // Each step masks with 0xff to keep a single byte, so every octet is always in the
            // range 0 to 255.
            sb.Append((ipInt & 0xff)).Append(".");
            sb.Append(((ipInt >> 8) & 0xff)).Append(".");
            sb.Append(((ipInt >> 16) & 0xff)).Append(".");
            // After the shift by 24, the top byte is the last octet and no trailing dot is added.
            sb.Append(((ipInt >> 24) & 0xff));
            return sb.ToString();
        }
    }

    
}
