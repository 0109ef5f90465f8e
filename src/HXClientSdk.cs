/*
 * Declares the managed side of a native camera library loaded from HxClientSDK\ice_ipcsdk.dll:
 * Cdecl P/Invoke entry points, the delegate types used for its callbacks, an MQTT configuration
 * struct, plate-type constants and small lookup helpers. The Open* functions return an IntPtr, and
 * the device calls take an IntPtr hSDK, which is where that handle goes. Callbacks reach the
 * native side either through the Open*Preview calls or through the Set*Callback functions.
 * CapImgToFile is the one helper that calls native code; it fills a managed buffer through
 * ICE_IPCSDK_Capture and writes the image bytes to disk.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace AlroRo
{
    /// <summary>
    /// Every member is static, so the class is only a container; nothing here keeps per-device
    /// state, and the caller must hold each hSDK handle and each callback delegate itself.
    /// </summary>
    public class HxClientSdk
    {

        /// <summary>
        /// Mirrors a native structure byte for byte and is passed by ref to ICE_IPCSDK_GetMqttCfg
        /// and ICE_IPCSDK_SetMqttCfg. With no StructLayout attribute, a C# struct is laid out
        /// sequentially and its strings use the ANSI character set. Each fixed-size field therefore
        /// sits at an offset set by all the fields before it. Changing the order of fields, a
        /// field's type or any SizeConst moves every later field and changes the struct size.
        /// </summary>
        public struct T_MqttCfgParam
        {
            public Int32 iMqttEn;                       // MQTT表示启用(1)/禁用(0) */
            public Int32 iProtoType;                    // MQTT表示0: Onenet MQTT协议, 1: Aliyun Mqtt协议, 2: 博感MQTT协议 */
            public Int32 iCamIdType;                    // 统一使用16进制mac作为设备的CamId */
            public Int32 iHeartEnable;                  // MQTT表示启用(1)/禁用(0) */
            public Int32 interval;                      // MQTT表示保活包间隔=15/25s */
            public Int32 iMaxSendCnt;                   // MQTT表示队列长度=5 */
            public Int32 iPostIoInStatEn;               // MQTT表示 推送输入IO状态(1)/ 禁用(0) */
            /// <summary>
            /// ByValArray embeds exactly 8 bytes inline rather than a pointer, so this array
            /// occupies 8 bytes of the structure.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] ioInNum;                      // 0: 输入1关联的设备ID; 1: 输入2 */
            public Int32 iPostFullEn;                   // MQTT表示 推送环境图(1)/ 禁用(0) */
            public Int32 iPostCloseupEn;                // MQTT表示 推送特写图(1)/ 禁用(0) */
            public Int32 iPostUart1DataEn;              // MQTT表示 推送故障检测数据(1)/禁止(0) */
            public Int32 iPostUart2DataEn;              // MQTT表示 推送地磁数据(1)/禁止(0) */
            /// <summary>
            /// ByValTStr embeds a 64-character ANSI buffer inline; one position is taken by the
            /// terminating null, so a longer string is cut to 63 characters when marshaled out.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucParkId;                      // 云平台停车场ID */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string acDomain;                       // MQTT表示 云服务器域名 */
            public Int32 iPort;                         // MQTT表示 云服务器端口 */
            public Int32 iTimeOut;                      // MQTT表示 MQTT视频流超时时间 10s */
            public Int32 iOssEn;                        // MQTT表示 启用(1)/禁用(0)七牛 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string aucOssDomain;                   // MQTT表示 七牛存储域名 */
            /// <summary>
            /// Unlike the neighbouring text fields, the key is a raw 64-byte array, so the caller
            /// must encode it to bytes and place it in an array of exactly this length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] acAccessKey;                  // MQTT表示 七牛AccessKey/阿里OSS AccessKeyId */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] acAccessSecret;               // MQTT表示 七牛AccessSecret/阿里OSS AccessSecret */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string acProductKey;                   // 阿里 oss需要的信息 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string acDevName;                      // 阿里 oss需要的信息 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string acDevSecret;                    // 阿里 oss需要的信息 */
            public Int32 iAuthEn;                       // MQTT表示 认证启用(1)/禁用(0) */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string acUserName;                     // MQTT关联用户名 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string acPassword;                     // MQTT关联密码 */
            public UInt32 uiVersion;                    // MQTT表示 PUSH版本=3 */
            public UInt32 uiExtVersion;                 // MQTT表示 PUSH扩展版本 */
            public Int32 iQos;                          // MQTT表示 MQTT消息质量0/1/2 */
            public Int32 iPicUploadType;                // MQTT表示 图片上传类型0: bae, 1: oss */
            public Int32 iOssServerOpt;                 // MQTT表示 oss服务器0/1/2 */
            public Int32 iOssTimeOut;                   // OSS图片上传超时30秒 */
            /// <summary>
            /// Both reserved arrays count toward the marshaled size (240 plus 2048 bytes), so they
            /// must keep these lengths for the later struct size to match even though nothing here
            /// reads them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 240)]
            public byte[] aucReserved;                    // 预留字段 */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
            public byte[] aucExtReserved;                       // 扩容 */
        }

        /// <summary>
        /// The delegate passed here is turned into a native function pointer, and the garbage
        /// collector does not know that native code holds it. The caller must keep a reference to
        /// the delegate, for example in a field, for as long as the callback stays registered. The
        /// same applies to every Set*Callback function and to the delegate arguments of the
        /// Open*Preview calls.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_SetPlateCallback(
            IntPtr hSDK,
            ICE_IPCSDK_OnPlate pfOnPlate,
            IntPtr pvParam);

        /*********************************************************************/
        /*                  提供的可以设置常用回调函数                       */
        /*设置历史识别结果回调函数                                           */
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ICE_IPCSDK_SetPastPlateCallBack(
            IntPtr hSDK,
            ICE_IPCSDK_OnPastPlate pfOnPastPlate,
            IntPtr pvPastPlateParam);
        //设置串口数据回调函数    
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ICE_IPCSDK_SetSerialPortCallBack(
            IntPtr hSDK,
            ICE_IPCSDK_OnSerialPort pfOnSerialPort,
            IntPtr pvSerialPortParam);
        //设置串口数据回调函数  
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ICE_IPCSDK_SetSerialPortCallBack_RS232(
            IntPtr hSDK,
            ICE_IPCSDK_OnSerialPort_RS232 pfOnSerialPort,
            IntPtr pvSerialPortParam);
        //设置相机主动断网回调函数
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ICE_IPCSDK_SetDeviceEventCallBack(
            IntPtr hSDK,
            ICE_IPCSDK_OnDeviceEvent pfOnDeviceEvent,
            IntPtr pvDeviceEventParam);
        //设置IO输入回调函数
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ICE_IPCSDK_SetIOEventCallBack(
            IntPtr hSDK,
            ICE_IPCSDK_OnIOEvent pfOnIOEvent,
            IntPtr pvIOEventParam);
        //设置原始数据回调接口
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ICE_IPCSDK_SetFrameCallback(
            IntPtr hSDK,
            ICE_IPCSDK_OnFrame_Planar pfOnFrame,
            IntPtr pvParam);
        /*********************************************************************/


        /*********************************************************************/
        /*                  提供的方法调用函数接口                           */
        //初始化
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_Init();

        //反初始化
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_Fini();

        //打开视频流带识别结果预览 - NEW
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr ICE_IPCSDK_OpenPreview([In][MarshalAs(UnmanagedType.LPStr)] string pcIP, byte u8OverTCP, byte u8MainStream, UInt32 hWnd, ICE_IPCSDK_OnPlate pfOnPlate, IntPtr pvPlateParam);
        /// <summary>
        /// Same as ICE_IPCSDK_OpenPreview with a password string added after the IP. Both strings
        /// are marshaled as null-terminated ANSI text, and the plate callback and its pvPlateParam
        /// are registered as part of opening the preview.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr ICE_IPCSDK_OpenPreview_Passwd([In][MarshalAs(UnmanagedType.LPStr)] string pcIP, [MarshalAs(UnmanagedType.LPStr)] string pcPasswd, byte u8OverTCP, byte u8MainStream, UInt32 hWnd, ICE_IPCSDK_OnPlate pfOnPlate, IntPtr pvPlateParam);


        //使用设备
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr ICE_IPCSDK_OpenDevice([In][MarshalAs(UnmanagedType.LPStr)] string pcIP);
        //获取MQTT配置
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetMqttCfg(IntPtr hSDK, ref T_MqttCfgParam pstParam);
        /// <summary>
        /// Takes the same struct by ref as ICE_IPCSDK_GetMqttCfg. Calling Get first, changing only
        /// the wanted fields and then calling Set sends the other fields back with the values read,
        /// including the reserved buffers.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetMqttCfg(IntPtr hSDK, ref T_MqttCfgParam pstParam);

        /// <summary>
        /// Password variant of ICE_IPCSDK_OpenDevice; the IntPtr it returns is the hSDK handle for
        /// the device calls below.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr ICE_IPCSDK_OpenDevice_Passwd([In][MarshalAs(UnmanagedType.LPStr)] string pcIP, [In][MarshalAs(UnmanagedType.LPStr)] string pcPasswd);


        //打开视频流
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr ICE_IPCSDK_Open([In][MarshalAs(UnmanagedType.LPStr)] string pcIP,
            byte u8OverTCP, UInt16 u16RTSPPort, UInt16 u16ICEPort, UInt16 u16OnvifPort, byte u8MainStream,
            UInt32 pfOnStream, IntPtr pvStreamParam, UInt32 pfOnFrame, IntPtr pvFrameParam);

        /// <summary>
        /// The stream and frame callback parameters are typed as plain UInt32 rather than as
        /// delegates, so no managed delegate is marshaled through this signature.
        /// ICE_IPCSDK_SetFrameCallback is the delegate-typed route for frame data.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr ICE_IPCSDK_Open_Passwd([In][MarshalAs(UnmanagedType.LPStr)] string pcIP,
            [In][MarshalAs(UnmanagedType.LPStr)] string pcPasswd,
            byte u8OverTCP, UInt16 u16RTSPPort, UInt16 u16ICEPort, UInt16 u16OnvifPort, byte u8MainStream,
            UInt32 pfOnStream, IntPtr pvStreamParam, UInt32 pfOnFrame, IntPtr pvFrameParam);
        //关闭视频流
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_Close(IntPtr hSDK);
        //开启推流并将视频流显示于指定的句柄
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_StartStream(IntPtr hSDK, byte u8MainStream, UInt32 hWnd);
        //关闭推流
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_StopStream(IntPtr hSDK);
        //打开道闸
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_OpenGate(IntPtr hSDK);
        //控制IO
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_ControlAlarmOut(IntPtr hSDK, UInt32 u32Index);

        /// <summary>
        /// The three ref parameters are outputs that native code writes through pointers to the
        /// caller's variables. They must be initialised before the call because C# requires that
        /// for ref arguments.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetAlarmOutConfig(IntPtr hSDK, UInt32 u32Index,
    ref UInt32 pu32IdleState, ref UInt32 pu32DelayTime, ref UInt32 pu32Reserve);

        /// <summary>
        /// Takes signed Int32 values where ICE_IPCSDK_GetAlarmOutConfig returns UInt32. Passing
        /// back values read from Get needs a cast; values up to 2147483647 keep the same number,
        /// and larger ones keep the same 32 bits but read as negative in C#.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetAlarmOutConfig(IntPtr hSDK, UInt32 u32Index,
        Int32 u32IdleState, Int32 u32DelayTime, Int32 u32Reserve);

        //开始/结束对相机说话
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_BeginTalk(IntPtr hSDK);
        /// <summary>
        /// Closes the talk session that ICE_IPCSDK_BeginTalk opens on the same handle.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_EndTalk(IntPtr hSDK);
        //触发识别
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_Trigger(IntPtr hSDK, StringBuilder pcNumber, StringBuilder pcColor,
        Byte[] pcPicData, UInt32 u32PicSize, ref UInt32 pu32PicLen);
        //触发识别IPCPlusSDK1.2新增接口
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_TriggerEx(IntPtr hSDK);
        //抓图
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_Capture(IntPtr hSDK, Byte[] pcPicData, UInt32 u32PicSize,
        ref UInt32 pu32PicLen);

        /// <summary>
        /// Captures one image through ICE_IPCSDK_Capture into a fixed 1 MiB buffer and writes only
        /// the reported length to fileName. It returns nothing, so a caller cannot tell whether a
        /// file was written.
        /// </summary>
        public static void CapImgToFile(IntPtr Handle, [In][MarshalAs(UnmanagedType.LPStr)] string fileName)
        {
            // Every exception is swallowed, including file-system errors and the ArgumentException
            // from Array.Copy below. A failure therefore leaves either no file or a file created
            // by FileMode.Create but not fully written.
            try
            {
                // Starts at 0 so that a capture that never sets the length fails the u32Len > 0
                // check and writes nothing.
                UInt32 u32Len = 0;
                // 1024 * 1024 = 1,048,576 bytes. The same number is passed as u32PicSize, so the
                // native side is told the true capacity of the buffer.
                Byte[] pcPicData = new Byte[1024 * 1024];
                // byte is blittable, so the array is pinned and passed as a pointer, and bytes
                // written by native code land directly in pcPicData. u32Len comes back through ref
                // with the image length.
                UInt32 iResult = ICE_IPCSDK_Capture(Handle, pcPicData, 1024 * 1024, ref u32Len);
                // Success is judged by a return value of exactly 1 together with a non-zero
                // length; any other result skips the write silently.
                if (iResult == 1 && u32Len > 0)
                {
                    // Trims the buffer to the real image size. For example, u32Len = 200,000
                    // copies bytes 0 to 199,999, and the remaining 848,576 bytes of the buffer are
                    // discarded. If u32Len were larger than 1,048,576, Array.Copy would throw and
                    // the catch block would end the method.
                    byte[] imgByte = new byte[u32Len];
                    Array.Copy(pcPicData, 0, imgByte, 0, imgByte.Length);
                    // FileMode.Create truncates an existing file of the same name, so a repeated
                    // capture to one path keeps only the latest image.
                    using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        // Writes the raw bytes unchanged, so the file has whatever image format
                        // the device sent.
                        bw.Write(imgByte);
                    }
                }
            }
            catch
            {

            }
        }

        //获取设备状态
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetStatus(IntPtr hSDK);
        //重启设备
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_Reboot(IntPtr hSDK);
        //同步设备时间
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SyncTime(IntPtr hSDK, UInt16 u16Year, Byte u8Month,
        Byte u8Day, Byte u8Hour, Byte u8Min, Byte u8Sec);
        //设备使用串口3来透传数据（智能相机需要）
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_TransSerialPort(IntPtr hSDK, byte[] Data, UInt32 u32Len);

        /// <summary>
        /// Overload for data already in unmanaged memory. The pointer must stay valid for the call,
        /// and u32Len gives the byte count because no array length travels with an IntPtr.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_TransSerialPort(IntPtr hSDK, IntPtr Data, UInt32 u32Len);

        /// <summary>
        /// The String has no MarshalAs attribute and is marshaled as null-terminated ANSI text.
        /// u32Len is supplied separately; string.Length counts UTF-16 characters, which can differ
        /// from the ANSI byte count for non-ASCII text.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_TransSerialPort_RS232(IntPtr hSDK, String pcData, UInt32 u32Len);
        //获取设备ID
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetDevID(IntPtr hSDK, StringBuilder szDevID);
        //开始记录推流并存储到镜头的内存中
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_StartRecord(IntPtr hSDK, [In][MarshalAs(UnmanagedType.LPStr)] string pcFileName);
        //停止记录推流
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_StopRecord(IntPtr hSDK);

        //设置OSD参数
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetOSDCfg(IntPtr hSDK, ref ICE_OSDAttr_S pstOSDAttr);
        //写入100字节的自定义数据到内部的flash
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_WriteUserData(IntPtr hSDK, [In][MarshalAs(UnmanagedType.LPStr)] string pcData);
        //读取100字节的自定义数据从内部的flash
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_ReadUserData(IntPtr hSDK, Byte[] pcData, int nSize);
        /// <summary>
        /// The data crosses as an ANSI-converted string rather than a byte array, so characters
        /// outside ASCII become whatever bytes the system code page produces. nOffset and nLen are
        /// passed through unchanged.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_WriteUserData_Binary(IntPtr hSDK, [In][MarshalAs(UnmanagedType.LPStr)] string pcData, UInt32 nOffset, UInt32 nLen);
        /// <summary>
        /// pcData is a caller-allocated buffer that is pinned like the capture buffer, so native
        /// writes are visible after the call. nSize is passed separately from the array, so it
        /// should not exceed pcData.Length.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_ReadUserData_Binary(IntPtr hSDK, Byte[] pcData, UInt32 nSize, UInt32 nOffset, UInt32 nLen);

        //设置工程模式的IP地址信息
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetIPAddr(IntPtr hSDK, ref UInt32 pu32IP, ref UInt32 pu32Mask, ref UInt32 pu32Gateway);
        /// <summary>
        /// The address, mask and gateway are raw 32-bit numbers, and nothing here converts from
        /// dotted text. Values to set must be in the same form that ICE_IPCSDK_GetIPAddr returns
        /// through its ref parameters.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetIPAddr(IntPtr hSDK,
    UInt32 u32IP, UInt32 u32Mask, UInt32 u32Gateway);
        //搜索同一网段的设备
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_SearchDev(StringBuilder szDevs);
        //openlog 参数为true时将日志保存到logPath指定的位置;false则关闭  logPath为null使用默认保存位置调试完成后禁用盒子内保存的日志 (SDK V2.18新增方法)
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void ICE_IPCSDK_LogConfig(int openLog, string logPath);
        //1.5.2 新增接口  设置相机设备广播设置.广播第几个 nIndex 为输入的 广播第几个等设备        
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_Broadcast(IntPtr hSDK, UInt16 nIndex);
        //1.5.2 新增接口  设置相机设备广播设置.传入播放的索引列表,如: 1#112,3#244  表示第1个1高速音柱广播112与第3个高速音柱播放244这两段音
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_BroadcastGroup(IntPtr hSDK, [In][MarshalAs(UnmanagedType.LPStr)] string pcIndex);
        //1.5.3 新增接口  设置相机的城市,传入范围1~12 对应不同的城市 设置相机城市的接口 (支持固件版本E-8.0-106(1)-173.build171012  和官方界面值对应关系 0 东城区/1 西城区/2密云区 /3 海淀区/4 延庆区/5 朝阳区/6 房山区/7 通州区/8 丰台区/ 9大兴区/10 昌平/11 顺义/12 石景山)
        //2019.5.9 新增后四个城市(13南京市，14无锡市，15常州市，16扬州市)
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetCity(IntPtr hSDK, UInt32 u32Index);
        //0806版本增加获取特征相似度接口
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static float ICE_IPCSDK_VBR_CompareFeat(float[] _pfResFeat1, UInt32 _iFeat1Len, float[] _pfReaFeat2, UInt32 _iFeat2Len);
        //提供设置识别区域
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetLoop(IntPtr hSDK, UInt32 nLeft, UInt32 nBottom, UInt32 nRight, UInt32 nTop,UInt32 nWidth, UInt32 nHeight);
        /// <summary>
        /// The four edges are ref outputs, while nWidth and nHeight are plain inputs. The argument
        /// order is left, bottom, right, top, the same as in ICE_IPCSDK_SetLoop, so mixing up
        /// bottom and top compiles but swaps the values.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetLoop(IntPtr hSDK, ref UInt32 nLeft, ref UInt32 nBottom, ref UInt32 nRight, ref UInt32 nTop, UInt32 nWidth, UInt32 nHeight);
        //2019.2.15 新版本固件提供了 设置识别模式0普通,1抓拍,2视频触发的主动触发方式
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetTriggerMode(IntPtr hSDK, UInt32 u32TriggerMode);
        /// <summary>
        /// Reads the mode back through a ref output; it is the counterpart of
        /// ICE_IPCSDK_SetTriggerMode, which takes the same value by value.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetTriggerMode(IntPtr hSDK, ref UInt32 pu32TriggerMode);
        //2019.6.15新增获取相机参数结构
        //抓拍图大小(分辨率+2047)+识别结果描述2047大小
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetCameraInfo(IntPtr hSDK, ref ICE_CameraInfo pstCameraInfo);
        //允许设置串口模式
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_GetUARTCfg(IntPtr hSDK, ref ICE_UART_PARAM pstUARTCfg);
        /// <summary>
        /// Takes the same ICE_UART_PARAM by ref as ICE_IPCSDK_GetUARTCfg, so reading, editing and
        /// then writing keeps the fields that were not changed.
        /// </summary>
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetUARTCfg(IntPtr hSDK, ref ICE_UART_PARAM pstUARTCfg);
        //2019.7.8新增开启相机绘制识别区域标定效果
        [DllImport(@"HxClientSDK\ice_ipcsdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 ICE_IPCSDK_SetDrawLoop(IntPtr hSDK, int nEnableDraw);

        #region 常量值
        /// <summary>
        /// Apart from 0, every value is a distinct power of two (1 through 2048), so the codes can
        /// be tested as bits. The helpers below compare whole values, not bits.
        /// </summary>
        public const UInt32 ICE_PLATE_UNCERTAIN = 0;                  //不确定
        public const UInt32 ICE_PLATE_BLUE = 1;                       //蓝牌
        public const UInt32 ICE_PLATE_YELLOW = 2;                     //黄牌
        public const UInt32 ICE_PLATE_POL = 4;                        //警牌
        public const UInt32 ICE_PLATE_WUJING = 8;                     //武警牌
        public const UInt32 ICE_PLATE_DBYELLOW = 16;                  //单双层黄牌
        public const UInt32 ICE_PLATE_MOTOR = 32;                     //摩托牌
        public const UInt32 ICE_PLATE_INSTRUCTIONCAR = 64;                  //教练牌
        public const UInt32 ICE_PLATE_MILITARY = 128;             //军牌
        public const UInt32 ICE_PLATE_PERSONAL = 256;                 //个性牌
        public const UInt32 ICE_PLATE_GANGAO = 512;                   //港澳牌
        public const UInt32 ICE_PLATE_EMBASSY = 1024;                 //使馆牌
        public const UInt32 ICE_PLATE_NONGLARE = 2048;                //有无牌车

        //是否是警车
        public static bool GetIsPolice(UInt32 nType)
        {
            // Uses exact equality with three of the codes (4, 8 and 128). A combined value such as
            // 4 | 8 = 12 therefore returns false, as does 0 for uncertain.
            if (((nType == ICE_PLATE_POL) || (nType == ICE_PLATE_WUJING)
                || (nType == ICE_PLATE_MILITARY)))
                return true;
            else
                return false;
        }
        //转换颜色
        public static string VehicleColor(int u32VehicleColor)
        {
            // The empty initial value is never returned, because the default branch assigns a
            // value for every code not listed.
            string szResult = "";
            // The parameter is an int, so a UInt32 colour from a callback such as u32VehicleColor
            // needs a cast. Values above 2147483647 become negative and fall to the default
            // branch.
            switch (u32VehicleColor)
            {
                case 1:
                    szResult = "红色";
                    break;
                case 2:
                    szResult = "绿色";
                    break;
                case 3:
                    szResult = "蓝色";
                    break;
                case 4:
                    szResult = "黄色";
                    break;
                case 5:
                    szResult = "白色";
                    break;
                case 6:
                    szResult = "灰色";
                    break;
                case 7:
                    szResult = "黑色";
                    break;
                case 8:
                    szResult = "紫色";
                    break;
                case 9:
                    szResult = "棕色";
                    break;
                case 10:
                    szResult = "粉色";
                    break;
                // Unknown codes, including 0 and anything above 10.
                default:
                    szResult = "未知";
                    break;
            }
            // The result is always a non-empty Chinese colour name. For example, 3 gives 蓝色 and 11
            // gives 未知.
            return szResult;
        }
        //车型描述
        public static string VehicleType(int nVehicleType)
        {
            // As in VehicleColor, the empty start value is always replaced, because the default
            // branch covers every code other than 1 to 6.
            string szResult = "";
            // Codes 1 to 6 have names; 0, negative values and anything above 6 map to 未知. The
            // nVehicleType of ICE_IPCSDK_OnPlate is an Int16, which widens to int without loss.
            switch (nVehicleType)
            {
                case 1:
                    szResult = "普通汽车";
                    break;
                case 2:
                    szResult = "面包车";
                    break;
                case 3:
                    szResult = "大客车";
                    break;
                case 4:
                    szResult = "箱式货车";
                    break;
                case 5:
                    szResult = "大货车";
                    break;
                case 6:
                    szResult = "非机动车";
                    break;
                default:
                    szResult = "未知";
                    break;
            }
            // For example, 2 returns 面包车 and 7 returns 未知.
            return szResult;
        }

        /*设备事件的定义*/
        //智能相机离线                                 */
        //智能相机在线                                 */
        public delegate void ICE_IPCSDK_OnDeviceEvent(IntPtr pvParam,
                        [In][MarshalAs(UnmanagedType.LPStr)] string pcIP, UInt32 u32EventType,
                        UInt32 u32EventData1, UInt32 u32EventData2, UInt32 u32EventData3, UInt32 u32EventData4);

        //图像数据回调函数
        public delegate void ICE_IPCSDK_OnFrame_Planar(IntPtr pvParam, UInt32 u32Timestamp,
                                    IntPtr pu8DataY, IntPtr pu8DataU, IntPtr pu8DataV,
                                    int s32LinesizeY, int s32LinesizeU, int s32LinesizeV,
                                    int s32Width, int s32Height);

        //IO事件回调函数
        public delegate void ICE_IPCSDK_OnIOEvent(IntPtr pvParam, [In][MarshalAs(UnmanagedType.LPStr)] string pcIP,
                                    UInt32 u32EventType, UInt32 u32IOData1,
                                    UInt32 u32IOData2, UInt32 u32IOData3, UInt32 u32IOData4);

        //历史抓拍结果回调函数
        public delegate void ICE_IPCSDK_OnPastPlate(IntPtr pvParam, [In][MarshalAs(UnmanagedType.LPStr)] string pcIP,
                                    UInt32 u32CapTime, [In][MarshalAs(UnmanagedType.LPStr)] string pcNumber, [In][MarshalAs(UnmanagedType.LPStr)] string pcColor,
                                    IntPtr pcPicData, UInt32 u32PicLen,
                                    IntPtr pcCloseUpPicData, UInt32 u32CloseUpPicLen,
                                    Int16 s16PlatePosLeft, Int16 s16PlatePosTop, Int16 s16PlatePosRight, Int16 s16PlatePosBottom,
                                    float fPlateConfidence, UInt32 u32VehicleColor, UInt32 u32PlateType, UInt32 u32VehicleDir, UInt32 u32AlarmType,
                                    UInt32 u32Reserved1, UInt32 u32Reserved2, UInt32 u32Reserved3, UInt32 u32Reserved4);

        //实时抓拍结果回调函数
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ICE_IPCSDK_OnPlate(IntPtr pvParam, [In][MarshalAs(UnmanagedType.LPStr)] string pcIP,
            [In][MarshalAs(UnmanagedType.LPStr)] string pcNumber, [In][MarshalAs(UnmanagedType.LPStr)] string pcColor,
            IntPtr pcPicData, UInt32 u32PicLen, IntPtr pcCloseUpPicData, UInt32 u32CloseUpPicLen,
            Int16 nSpeed, Int16 nVehicleType, Int16 nReserved1, Int16 nReserved2, float fPlateConfidence, UInt32 u32VehicleColor,
            UInt32 u32PlateType, UInt32 u32VehicleDir, UInt32 u32AlarmType, UInt32 u32SerialNum, UInt32 uCapTime,
            UInt32 u32ResultHigh, UInt32 u32ResultLow);

        //串口数据回调接口
        public delegate void ICE_IPCSDK_OnSerialPort(IntPtr pvParam, [In][MarshalAs(UnmanagedType.LPStr)] string pcIP,
                                    IntPtr pcData, UInt32 u32Len);

        /// <summary>
        /// Has the same parameter list as ICE_IPCSDK_OnSerialPort, but as a separate delegate type
        /// it can only be passed to ICE_IPCSDK_SetSerialPortCallBack_RS232. pcData points to u32Len
        /// bytes of unmanaged memory; Marshal.Copy(pcData, buffer, 0, (int)u32Len) copies them into
        /// a managed array.
        /// </summary>
        public delegate void ICE_IPCSDK_OnSerialPort_RS232(IntPtr pvParam, [In][MarshalAs(UnmanagedType.LPStr)] string pcIP,
                                    IntPtr pcData, UInt32 u32Len);

        #endregion
    }

}
