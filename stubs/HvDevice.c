/* Stand-in, not vendor code: replaces the XLT vendor's native HvDevice.dll, which cannot be had
 * here. Only the functions XLTSdkImpl calls. The cameras are the XLT lines of cameras.txt; an
 * opened handle is the camera's serial, and its parameter document is the file SERIAL.xml. */
#include "standin_cameras.h"

/* Laid out as C# marshals XltLPRSDK.CDevBasicInfo. */
typedef struct
{
    char szIP[64], szMask[64], szGateway[64];
    char szMac[128], szModelVersion[128], szSN[128], szWorkMode[128], szDevType[128],
        szDevVersion[128], szMode[128], szRemark[128], szBackupVersion[128], szFPGAVersion[128],
        szKernelVersion[128], szUbootVersion[128], szUBLVersion[128], szFirmwareVersion[128],
        szNetPackageVersion[128];
} CDevBasicInfo;

int HVAPI_SearchDeviceEx(CDevBasicInfo *rgDevInfo, int *pnDevCount)
{
    standin_camera list[256];
    int i, n = standin_load("XLT", list, *pnDevCount < 256 ? *pnDevCount : 256);

    for (i = 0; i < n; i++)
    {
        memset(&rgDevInfo[i], 0, sizeof(CDevBasicInfo));
        snprintf(rgDevInfo[i].szIP, sizeof(rgDevInfo[i].szIP), "%s", list[i].ip);
        snprintf(rgDevInfo[i].szSN, sizeof(rgDevInfo[i].szSN), "%s", list[i].serial);
        snprintf(rgDevInfo[i].szDevVersion, sizeof(rgDevInfo[i].szDevVersion), "%s", list[i].version);
    }
    *pnDevCount = n;
    return 0;
}

void *HVAPI_OpenEx(const char *szIp, const char *szApiVer)
{
    return standin_open("XLT", szIp);
}

int HVAPI_CloseEx(void *hHandle)
{
    free(hHandle);
    return 0;
}

int HVAPI_GetParamEx(void *hHandle, char *szParamDoc, int nBufLen, int *pnRetLen)
{
    *pnRetLen = (int)standin_file(hHandle, ".xml", "rb", szParamDoc, nBufLen);
    return *pnRetLen > 0 ? 0 : -1;
}

/* Writes the document up to its first NUL. */
int HVAPI_SetParamEx(void *hHandle, const char *XMLDoc)
{
    size_t n = strlen(XMLDoc);
    return hHandle && standin_file(hHandle, ".xml", "wb", (void *)XMLDoc, n) == n ? 0 : -1;
}
