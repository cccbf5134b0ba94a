/*
 * Collects hardware descriptions by handing each query to WMIinfo.MulGetHardwareInfo, which
 * returns "Name=Value" lines. The methods share no state and can be called in any order.
 */
using System;
using System.Management;
using System.Windows;

namespace Weldalio.Sdk.Apm
{
    public class HardWareInfo
    {
        /// <summary>
        /// GPU
        /// </summary>
        /// <returns>GPUinfo</returns>
        public static string GetGPUInfo()
        {
            // Passing no key name returns every property of every video controller.
            return WMIinfo.MulGetHardwareInfo(HardwareEnum.Win32_VideoController);
        }
        /// <summary>
        /// GetBaseBorad
        /// </summary>
        /// <returns>GetBaseBorad</returns>
        public static string GetBaseBoardInfo()
        {
            // Runs two separate queries, so all Manufacturer lines come first and then all Product
            // lines. Either half can be the fallback text on failure.
            return WMIinfo.MulGetHardwareInfo(HardwareEnum.Win32_BaseBoard, "Manufacturer") + WMIinfo.MulGetHardwareInfo(HardwareEnum.Win32_BaseBoard, "Product");
        }
        /// <summary>
        /// CPU
        /// </summary>
        /// <returns>CPUinfo</returns>
        public static string GetCpuInfo()
        {
            return WMIinfo.MulGetHardwareInfo(HardwareEnum.Win32_Processor, "Name");
        }
        /// <summary>
        /// Memory sticks
        /// </summary>
        /// <returns>Memoryinfo</returns>
        public static string GetMemoryInfo()
        {
            return WMIinfo.MulGetHardwareInfo(HardwareEnum.Win32_PhysicalMemory, "Capacity");
        }
    }
}
