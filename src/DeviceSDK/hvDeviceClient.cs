/*
 * Names connection types and statuses as uint enums, as every value exceeds int.MaxValue.
 */
namespace AlroRo.DeviceSDK
{
    public enum HvConnectType : uint
    {
        CONN_TYPE_UNKNOWN = 0xffff0000,
        CONN_TYPE_IMAGE = 0xffff0001,
        CONN_TYPE_VIDEO = 0xffff0002,
        CONN_TYPE_RECORD = 0xffff0003
    }

    /// <summary>
    /// Status codes share the high half 0xffff and differ only in the low bits.
    /// </summary>
    public enum HvConnectStatus : uint
    {
        CONN_STATUS_UNKNOWN = 0xffff0400,
        CONN_STATUS_NORMAL = 0xffff0401,
        CONN_STATUS_DISCONN = 0xffff0402,
        CONN_STATUS_RECONN = 0xffff0403,
        CONN_STATUS_RECVDONE = 0xffff0404,
        CONN_STATUS_CONNFIRST = 0xffff0405,
        CONN_STATUS_CONNOVERTIME = 0xffff0406
    }
}
