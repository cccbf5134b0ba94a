using System;
using System.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Whether this machine can run Lumi, the client's companion program (the side bar and the
    /// screenshot analysis open it).
    /// </summary>
    public static class LumiSystemSupport
    {
        /// <summary>
        /// The installer's rule for Lumi (096 AddonConfigService): 64-bit Windows 10 1809 (build 17763)
        /// or later, Windows Server 2019 or later alike.
        /// </summary>
        public static bool IsLumiSupportedForCurrentMachine()
        {
            var version = Environment.OSVersion;
            return version.Platform == PlatformID.Win32NT && Environment.Is64BitOperatingSystem
                && version.Version.Major >= 10 && version.Version.Build >= 17763;
        }

        /// <summary>
        /// Whether this launch runs with Lumi: the machine supports it and the launcher started
        /// this instance for Lumi (its --lumi-primary argument, which a restart does not pass on).
        /// Read once per launch.
        /// </summary>
        public static bool IsLumiEnabledAtStartup() => enabledAtStartup.Value;

        /// <summary>
        /// Whether the machine can run Lumi (002's main chart page shows its side-panel fold buttons then).
        /// </summary>
        public static bool IsSupported => IsLumiSupportedForCurrentMachine();

        private static readonly Lazy<bool> enabledAtStartup = new Lazy<bool>(() =>
            IsLumiSupportedForCurrentMachine() && Environment.GetCommandLineArgs().Contains("--lumi-primary"));
    }
}
