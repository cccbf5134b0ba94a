using System;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Reads hardware, OS, locale and DPI information for this machine.
    /// </summary>
    public interface ISystemInfoHelper : IWeldalioInterface
    {
        /// <summary>
        /// No values are set explicitly, so the order defines the numbers: XP is 0 and Windows11 is
        /// 7. Add new members only at the end.
        /// </summary>
        enum WinVersion
        {
            /// <summary>
            /// Xp
            /// </summary>
            WindowsXp,
            /// <summary>
            /// Windowsvista
            /// </summary>
            Windowsvista,
            /// <summary>
            /// Windows7
            /// </summary>
            Windows7,
            /// <summary>
            /// Windows8
            /// </summary>
            Windows8,
            /// <summary>
            /// Windows8.1
            /// </summary>
            Windows8_1,
            /// <summary>
            /// Windows10
            /// </summary>
            Windows10,
            /// <summary>
            /// WindowsNext
            /// </summary>
            WindowsNext,
            /// <summary>
            /// Windows 11
            /// </summary>
            Windows11
        }

        /// <summary>
        /// cpu名称
        /// </summary>
        string CpuName { get; }

        /// <summary>
        /// 总物理内存
        /// </summary>
        string TotalPhyMemory { get; }

        /// <summary>
        /// GPU信息
        /// </summary>
        string GPUInfo { get; }

        /// <summary>
        /// 母板信息
        /// </summary>
        string BaseBoardInfo { get; }

        /// <summary>
        /// 内存型号
        /// </summary>
        string MemoryInfo { get; }
        /// <summary>
        /// Operating system description.
        /// </summary>
        string OSInfo { get; }

        /// <summary>
        /// 客户端的语言和时区
        /// 格式zh-CN| +08: 00
        /// </summary>
        string LanguageInfo { get; }

        /// <summary>
        /// 客户端系统时区
        /// </summary>
        string TimeZoneInfo { get; }

        /// <summary>
        /// windows版本信息
        /// </summary>
        WinVersion WindowsVersion { get; }

        /// <summary>
        /// windows版本名称
        /// </summary>
        string WindowsVersionName { get; }

        /// <summary>
        /// windows完整的版本信息
        /// </summary>
        string WholeWindowsVersion { get; }

        // 设备唯一标识符
        string RSAiMEI { get; }

        /// <summary>
        /// An empty keyName is the default; GetHardwareInfo reads one property of the given
        /// hardware class.
        /// </summary>
        string GetHardwareInfo(HardwareEnum hardType, string keyName = "");

        /// <summary>
        /// Display DPI scale factor; assumed to be 1.0 at 96 DPI.
        /// </summary>
        double DpiScale { get; }

    }
}
