/* Stand-in, not vendor code: replaces the HX vendor's native ice_ipcsdk.dll, which cannot be had
 * here. Only the functions the program calls. The cameras are the HX lines of cameras.txt; an
 * opened handle is the camera's serial. SetMqttCfg keeps the whole block in SERIAL.mqtt and
 * Capture hands out the bytes of SERIAL.jpg. */
#include <stdint.h>
#include "standin_cameras.h"

/* Laid out as C# marshals HxClientSdk.T_MqttCfgParam. */
typedef struct
{
    int32_t iMqttEn, iProtoType, iCamIdType, iHeartEnable, interval, iMaxSendCnt, iPostIoInStatEn;
    uint8_t ioInNum[8];
    int32_t iPostFullEn, iPostCloseupEn, iPostUart1DataEn, iPostUart2DataEn;
    char aucParkId[64];
    char acDomain[128];
    int32_t iPort, iTimeOut, iOssEn;
    char aucOssDomain[128];
    uint8_t acAccessKey[64];
    uint8_t acAccessSecret[64];
    char acProductKey[32];
    char acDevName[32];
    char acDevSecret[64];
    int32_t iAuthEn;
    char acUserName[64];
    char acPassword[64];
    uint32_t uiVersion, uiExtVersion;
    int32_t iQos, iPicUploadType, iOssServerOpt, iOssTimeOut;
    uint8_t aucReserved[240];
    uint8_t aucExtReserved[2048];
} T_MqttCfgParam;

/* Laid out as C# marshals ICE_CameraInfo. */
typedef struct
{
    char szAppTime[64];
} ICE_CameraInfo;

void ICE_IPCSDK_Init(void)
{
}

/* One "SERIAL IP\r\n" per listed HX camera. */
void ICE_IPCSDK_SearchDev(char *szDevs)
{
    standin_camera list[64];
    int i, n = standin_load("HX", list, 64);

    szDevs[0] = '\0';
    for (i = 0; i < n; i++)
        snprintf(szDevs + strlen(szDevs), 4096 - strlen(szDevs), "%s %s\r\n", list[i].serial, list[i].ip);
}

void *ICE_IPCSDK_OpenDevice(const char *pcIP)
{
    return standin_open("HX", pcIP);
}

void ICE_IPCSDK_Close(void *hSDK)
{
    free(hSDK);
}

uint32_t ICE_IPCSDK_GetCameraInfo(void *hSDK, ICE_CameraInfo *pstCameraInfo)
{
    standin_camera list[64];
    int i, n = standin_load("HX", list, 64);

    for (i = 0; hSDK && i < n; i++)
    {
        if (strcmp(list[i].serial, (char *)hSDK) == 0)
        {
            snprintf(pstCameraInfo->szAppTime, sizeof(pstCameraInfo->szAppTime), "%s", list[i].version);
            return 1;
        }
    }
    return 0;
}

uint32_t ICE_IPCSDK_GetMqttCfg(void *hSDK, T_MqttCfgParam *pstParam)
{
    if (!hSDK)
        return 0;
    memset(pstParam, 0, sizeof(*pstParam));
    standin_file(hSDK, ".mqtt", "rb", pstParam, sizeof(*pstParam));
    return 1;
}

uint32_t ICE_IPCSDK_SetMqttCfg(void *hSDK, T_MqttCfgParam *pstParam)
{
    return standin_file(hSDK, ".mqtt", "wb", pstParam, sizeof(*pstParam)) == sizeof(*pstParam);
}

uint32_t ICE_IPCSDK_Capture(void *hSDK, uint8_t *pcPicData, uint32_t u32PicSize, uint32_t *pu32PicLen)
{
    *pu32PicLen = (uint32_t)standin_file(hSDK, ".jpg", "rb", pcPicData, u32PicSize);
    return *pu32PicLen > 0;
}
