/* Stand-in, not vendor code: the camera list and camera files shared by the native stand-ins of
 * the vendors' SDKs (ice_ipcsdk.c, HvDevice.c). The cameras are devices and cannot be had here.
 * Each line of cameras.txt, in the folder named by CAMERA_STANDIN_DIR (else the current folder),
 * reads VENDOR SERIAL IP VERSION MODEL [TOPICS]. */
#ifndef STANDIN_CAMERAS_H
#define STANDIN_CAMERAS_H

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    char serial[128];
    char ip[64];
    char version[128];
    char model[128];
} standin_camera;

/* The path of a file in the stand-ins' folder. */
static void standin_path(char *path, size_t size, const char *name, const char *ext)
{
    const char *dir = getenv("CAMERA_STANDIN_DIR");
    snprintf(path, size, "%s/%s%s", dir ? dir : ".", name, ext);
}

/* Reads the vendor's cameras into list, at most max of them; returns how many. */
static int standin_load(const char *vendor, standin_camera *list, int max)
{
    char path[1024], line[1024], v[32];
    int count = 0;
    FILE *f;

    standin_path(path, sizeof(path), "cameras", ".txt");
    f = fopen(path, "r");
    if (!f)
        return 0;
    while (count < max && fgets(line, sizeof(line), f))
    {
        standin_camera *c = &list[count];
        if (sscanf(line, "%31s %127s %63s %127s %127s", v, c->serial, c->ip, c->version, c->model) == 5
            && strcmp(v, vendor) == 0)
            count++;
    }
    fclose(f);
    return count;
}

/* The serial of the vendor's camera listed at ip, copied with strdup as an opened handle; NULL
 * when no such camera is listed. */
static char *standin_open(const char *vendor, const char *ip)
{
    standin_camera list[256];
    int i, n = standin_load(vendor, list, 256);

    for (i = 0; ip && i < n; i++)
    {
        if (strcmp(list[i].ip, ip) == 0)
            return strdup(list[i].serial);
    }
    return NULL;
}

/* Reads or writes size bytes of the file SERIAL+ext of an opened camera; returns how many were
 * moved. */
static size_t standin_file(void *handle, const char *ext, const char *mode, void *data, size_t size)
{
    char path[1024];
    size_t n = 0;
    FILE *f;

    if (!handle)
        return 0;
    standin_path(path, sizeof(path), (char *)handle, ext);
    f = fopen(path, mode);
    if (!f)
        return 0;
    n = mode[0] == 'r' ? fread(data, 1, size, f) : fwrite(data, 1, size, f);
    fclose(f);
    return n;
}

#endif
