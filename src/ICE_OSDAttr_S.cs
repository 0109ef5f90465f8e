using System.Runtime.InteropServices;

namespace AlroRo
{
    /// <summary>
    /// OSD settings passed to ICE_IPCSDK_SetOSDCfg; no field is used by this program.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ICE_OSDAttr_S
    {
    }
}
