using System.Runtime.InteropServices;

namespace AlroRo
{
    /// <summary>
    /// Serial port settings passed to ICE_IPCSDK_GetUARTCfg and ICE_IPCSDK_SetUARTCfg; no field
    /// is used by this program.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ICE_UART_PARAM
    {
    }
}
