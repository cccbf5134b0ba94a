/*
 * Provides a MAC address string that identifies the machine. GetOrGeneratePersistentMacAddress
 * prefers a valid address saved in users/persistent_mac.txt. Otherwise it picks the best active
 * physical Ethernet or wireless adapter, and only when none qualifies does it generate a random
 * locally administered address and save it. GetMacAddress is a separate, simpler path that takes
 * the first adapter with any hardware address from a settable cached interface list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

using Weldalio.Core.DataModel;

namespace Weldalio.Util;

public class HardWareHelper
{
    private static readonly string UsersPath = Path.Combine(ApplicationHelper.BaseDirectory, "users");
    private static readonly string MacAddressFilePath = Path.Combine(UsersPath, "persistent_mac.txt");
    /// <summary>
    /// Matched as substrings of the lower-cased adapter description.
    /// </summary>
    private static readonly List<string> VirtualAdapterKeywords = new List<string>
    {
        "virtual", "vmware", "vbox", "virtualbox", "tap-windows", "vpn", "bluetooth", "loopback", "hyper-v", "isatap"
    };
    /// <summary>
    /// Compared against the upper-case, dash-separated form that FormatMacAddress produces, so
    /// entries must use that same form.
    /// </summary>
    private static readonly List<string> VirtualMacAddressPrefixes = new List<string>
    {
        "00-50-56", "00-0C-29", "00-1C-42", "08-00-27", "00-05-69", "00-03-FF"
    };

    /// <summary>
    /// 在应用程序启动的最早期调用此方法。
    /// 它会查找合适的物理MAC地址，找不到时生成并持久化一个模拟地址。
    /// </summary>
    /// <returns>返回获取或生成的持久化MAC地址。</returns>
    public static string GetOrGeneratePersistentMacAddress()
    {
        if (File.Exists(MacAddressFilePath))
        {
            try
            {
                string storedMac = File.ReadAllText(MacAddressFilePath).Trim();
                // A file whose text fails the format check, or that cannot be read, falls through
                // to detection instead of being used.
                if (IsValidMacAddress(storedMac))
                {
                    return storedMac;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "HardWareHelper.GetLocalSimulateMacAddress", "");
            }
        }

        string detectedMac = FindActivePhysicalMacAddress();

        // A detected physical address is returned without being written, so the file is only
        // created for generated addresses. A write failure here is not caught.
        if (string.IsNullOrEmpty(detectedMac))
        {
            detectedMac = GenerateSimulatedMacAddress();
            Directory.CreateDirectory(UsersPath);
            File.WriteAllText(MacAddressFilePath, detectedMac);
        }

        return detectedMac;
    }

    /// <summary>
    /// 查找当前处于活动状态的物理网卡MAC地址。
    /// </summary>
    /// <returns>如果找到物理MAC地址，则返回该地址，否则返回null。</returns>
    private static string FindActivePhysicalMacAddress()
    {
        try
        {
            // Filters apply in order: the adapter is up and has a non-empty address, its type is
            // Ethernet or wireless, and it is not virtual by description or address prefix.
            var eligibleInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                // 1. 处于启用状态且有MAC地址的接口
                .Where(nic => nic.GetPhysicalAddress() != null
                              && nic.GetPhysicalAddress().ToString().Length > 0
                              && nic.OperationalStatus == OperationalStatus.Up)
                // 2. 接口类型为以太网或无线
                .Where(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                              || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                // 3. 排除虚拟接口
                .Where(nic => !IsVirtual(nic))
                .ToList();

            if (!eligibleInterfaces.Any())
            {
                LogHelper.Quote.LogError("can not find valid physical macaddress");
                return null;
            }

            // Ethernet ranks before wireless, then the higher reported speed wins; e.g. a 100
            // Mbit/s Ethernet adapter beats a 1 Gbit/s wireless one.
            var bestInterface = eligibleInterfaces
                .OrderByDescending(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .ThenByDescending(nic => nic.Speed)
                .FirstOrDefault();

            return FormatMacAddress(bestInterface?.GetPhysicalAddress());
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "HardWareHelper.FindActivePhysicalMacAddress", "");
        }

        return null;
    }

    /// <summary>
    /// 生成一个模拟的MAC地址。
    /// </summary>
    /// <returns>生成并返回一个模拟的MAC地址。</returns>
    private static string GenerateSimulatedMacAddress()
    {
        var random = new Random();
        byte[] macBytes = new byte[6];
        random.NextBytes(macBytes);

        // 清除第一个字节的最低位（单播）并设置次低位，表示这是一个本地管理地址（Locally Administered Address）
        // 这可以避免与真实的物理地址冲突
        macBytes[0] = (byte)((macBytes[0] & 0xFE) | 0x02);

        return string.Join("-", macBytes.Select(b => b.ToString("X2")));
    }

    /// <summary>
    /// 检查网络接口是否为虚拟接口。
    /// </summary>
    private static bool IsVirtual(NetworkInterface nic)
    {
        string description = nic.Description.ToLower();
        string macAddress = FormatMacAddress(nic.GetPhysicalAddress());

        // An adapter with no address bytes counts as virtual.
        if (string.IsNullOrEmpty(macAddress)) return true;

        // 通过描述关键词排除虚拟网卡
        if (VirtualAdapterKeywords.Any(keyword => description.Contains(keyword)))
            return true;

        // 通过MAC地址前缀排除
        if (VirtualMacAddressPrefixes.Any(prefix => macAddress.StartsWith(prefix)))
            return true;

        return false;
    }

    private static string FormatMacAddress(PhysicalAddress physicalAddress)
    {
        if (physicalAddress == null) return null;
        var bytes = physicalAddress.GetAddressBytes();
        if (bytes == null || bytes.Length == 0) return null;

        // Six bytes give a 17-character string such as "00-1A-2B-3C-4D-5E".
        return string.Join("-", bytes.Select(b => b.ToString("X2")));
    }

    /// <summary>
    /// 检查是否为有效的MAC地址
    /// </summary>
    private static bool IsValidMacAddress(string mac)
    {
        if (string.IsNullOrWhiteSpace(mac))
            return false;

        // Accepts six two-digit hex groups joined by colons or dashes, in either letter case.
        return Regex.IsMatch(mac, @"^([0-9A-Fa-f]{2}[:-]){5}([0-9A-Fa-f]{2})$");
    }

    /// <summary>
    /// 设备在线信息时使用的MAC地址获取逻辑。
    /// 返回持久化的MAC地址
    /// </summary>
    /// <returns></returns>
    public static string GetOnlineMacAddress()
    {
        return GetOrGeneratePersistentMacAddress();
    }

    public static string GetMacAddress()
    {
        try
        {
            // The interface list is read once and kept in CurrentNetworkInterfaces, which callers
            // may also set. Later adapter changes are not seen until that list is replaced.
            if (CurrentNetworkInterfaces == null)
            {
                CurrentNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            NetworkInterface[] nicArr = CurrentNetworkInterfaces;
            string mac = string.Empty; ;
            // The first interface in the list that has a hardware address is used, whatever its type.
            for (int i = 0; i < nicArr.Length; i++)
            {
                mac = nicArr[i].GetPhysicalAddress().ToString();
                if (mac.Length > 0)
                    break;
            }
            List<string> parts = new List<string>();
            // PhysicalAddress.ToString gives unseparated hex such as "001A2B3C4D5E", which this
            // loop splits into dash-joined pairs. If no adapter had an address, mac stays empty
            // and an empty string is returned.
            for (int i = 0; i < mac.Length; i = ((i + 1) + 1))
            {
                string temp = "";
                temp = $"{mac[i]}{mac[i + 1]}";
                parts.Add(temp);
            }
            return string.Join("-", parts);
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "HardWareHelper.GetMacAddress", "");
            // Errors are logged, and a fixed zero address string is returned instead of throwing.
            return "00-00-00-00-00-00";
        }
    }

    public static NetworkInterface[] CurrentNetworkInterfaces { get; set; } = null;
}
