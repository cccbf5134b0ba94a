/*
 * Stand-in for HardInfoDll.dll, the native hardware reader that Product.B2B's sign-in asks for this
 * machine's details (032_ProductB2B/src/HardInfoApiWrapper.cs, through Utility).
 *
 * Each function writes this machine's value, as the system gives it, into the caller's buffer of lSize
 * bytes, cut to fit and ended by a zero, and returns the length written (-1 without a buffer):
 * the disk that holds "/", the processor's signature, the network adapters' addresses, the first local
 * IPv4 address, and a hardware code made from the first three.
 * Built by stubs/NativeStub.targets as libHardInfoDll.dll.so, which Mono loads for
 * "HardInfoDll.dll".
 */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <ifaddrs.h>
#include <limits.h>
#include <linux/if_packet.h>
#include <net/if.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <unistd.h>
#if defined(__x86_64__) || defined(__i386__)
#include <cpuid.h>
#endif

/* The adapter kind bit that HardInfoApiWrapper.MAC_VIRTUAL names: without it, virtual adapters are left out. */
#define MAC_VIRTUAL 0x08

static int put(char *out, int size, const char *text)
{
    if (!out || size <= 0) return -1;
    snprintf(out, (size_t)size, "%s", text);
    return (int)strlen(out);
}

/* The first line of a file, without its line end; empty where it cannot be read. */
static void read_line(const char *path, char *out, size_t size)
{
    FILE *f = fopen(path, "r");
    out[0] = 0;
    if (!f) return;
    if (fgets(out, (int)size, f)) out[strcspn(out, "\r\n")] = 0;
    fclose(f);
}

/* The disk that holds "/": its serial, else its model, else its device name. */
static void disk_info(char *out, size_t size)
{
    struct stat st;
    char dir[PATH_MAX], path[PATH_MAX + 32];
    static const char *names[] = { "device/serial", "serial", "device/model" };
    out[0] = 0;
    if (stat("/", &st) != 0) return;
    snprintf(dir, sizeof(dir), "/sys/dev/block/%u:%u", major(st.st_dev), minor(st.st_dev));
    snprintf(path, sizeof(path), "%s/partition", dir);
    if (access(path, F_OK) == 0) strncat(dir, "/..", sizeof(dir) - strlen(dir) - 1);
    for (size_t i = 0; i < sizeof(names) / sizeof(names[0]) && !out[0]; i++)
    {
        snprintf(path, sizeof(path), "%s/%s", dir, names[i]);
        read_line(path, out, size);
    }
    if (!out[0] && realpath(dir, path))
    {
        snprintf(out, size, "%s", strrchr(path, '/') ? strrchr(path, '/') + 1 : path);
    }
}

/* The processor's signature as the processor reports it (CPUID leaf 1, EDX then EAX); elsewhere /proc/cpuinfo's serial. */
static void cpu_serial(char *out, size_t size)
{
    out[0] = 0;
#if defined(__x86_64__) || defined(__i386__)
    unsigned int eax, ebx, ecx, edx;
    if (__get_cpuid(1, &eax, &ebx, &ecx, &edx))
    {
        snprintf(out, size, "%08X%08X", edx, eax);
    }
#else
    char line[256];
    FILE *f = fopen("/proc/cpuinfo", "r");
    if (!f) return;
    while (fgets(line, sizeof(line), f))
    {
        char *colon = strchr(line, ':');
        if (colon && strncmp(line, "Serial", 6) == 0)
        {
            snprintf(out, size, "%s", colon + 2);
            out[strcspn(out, "\r\n")] = 0;
            break;
        }
    }
    fclose(f);
#endif
}

/* Whether the adapter has no device behind it (loopback, bridges, tunnels). */
static int is_virtual(const char *name)
{
    char link[PATH_MAX], target[PATH_MAX];
    snprintf(link, sizeof(link), "/sys/class/net/%s", name);
    return !realpath(link, target) || strstr(target, "/devices/virtual/") != NULL;
}

/* The adapters' addresses (AA:BB:CC:DD:EE:FF), joined by ','; the virtual ones only where the type holds MAC_VIRTUAL. */
static void mac_info(char *out, size_t size, uint32_t type)
{
    struct ifaddrs *list, *it;
    out[0] = 0;
    if (getifaddrs(&list) != 0) return;
    for (it = list; it; it = it->ifa_next)
    {
        if (!it->ifa_addr || it->ifa_addr->sa_family != AF_PACKET || (it->ifa_flags & IFF_LOOPBACK)) continue;
        if (!(type & MAC_VIRTUAL) && is_virtual(it->ifa_name)) continue;
        struct sockaddr_ll *ll = (struct sockaddr_ll *)it->ifa_addr;
        if (ll->sll_halen != 6) continue;
        char mac[24];
        snprintf(mac, sizeof(mac), "%02X:%02X:%02X:%02X:%02X:%02X", ll->sll_addr[0], ll->sll_addr[1],
                 ll->sll_addr[2], ll->sll_addr[3], ll->sll_addr[4], ll->sll_addr[5]);
        if (out[0]) strncat(out, ",", size - strlen(out) - 1);
        strncat(out, mac, size - strlen(out) - 1);
    }
    freeifaddrs(list);
}

int DLL_HI_C_GetHDDInfo(char *pszHDDInfo, int32_t lSize)
{
    char text[512];
    disk_info(text, sizeof(text));
    return put(pszHDDInfo, lSize, text);
}

int DLL_HI_C_GetCPUSerial(char *pszCPUSerial, int32_t lSize)
{
    char text[256];
    cpu_serial(text, sizeof(text));
    return put(pszCPUSerial, lSize, text);
}

int DLL_HI_C_GetMACInfo(char *pszMACInfo, int32_t lSize, uint32_t type)
{
    char text[1024];
    mac_info(text, sizeof(text), type);
    return put(pszMACInfo, lSize, text);
}

/* The first IPv4 address of an adapter that is up and not the loopback; the loopback's where there is none. */
int DLL_HI_C_GetLocalIP(char *pszLocalIP, int32_t lSize)
{
    struct ifaddrs *list, *it;
    char text[INET_ADDRSTRLEN] = "", loopback[INET_ADDRSTRLEN] = "";
    if (getifaddrs(&list) == 0)
    {
        for (it = list; it && !text[0]; it = it->ifa_next)
        {
            if (!it->ifa_addr || it->ifa_addr->sa_family != AF_INET || !(it->ifa_flags & IFF_UP)) continue;
            inet_ntop(AF_INET, &((struct sockaddr_in *)it->ifa_addr)->sin_addr,
                      (it->ifa_flags & IFF_LOOPBACK) ? loopback : text, INET_ADDRSTRLEN);
        }
        freeifaddrs(list);
    }
    return put(pszLocalIP, lSize, text[0] ? text : loopback);
}

/* The FNV-1a hash of the disk, processor and adapters' texts, in sixteen hexadecimal digits. */
int DLL_HI_C_GetHardInfo(char *pszHardInfo, int32_t lSize)
{
    char parts[3][1024], text[17];
    uint64_t hash = 1469598103934665603ULL;
    disk_info(parts[0], sizeof(parts[0]));
    cpu_serial(parts[1], sizeof(parts[1]));
    mac_info(parts[2], sizeof(parts[2]), 0xFF ^ MAC_VIRTUAL);
    for (int i = 0; i < 3; i++)
    {
        for (const unsigned char *p = (const unsigned char *)parts[i]; ; p++)
        {
            hash = (hash ^ *p) * 1099511628211ULL;
            if (!*p) break;
        }
    }
    snprintf(text, sizeof(text), "%016llX", (unsigned long long)hash);
    return put(pszHardInfo, lSize, text);
}
