using System;
using Microsoft.Win32;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The system browser (Internet Explorer) that the web pages' browser controls run on. Its version
    /// is read once, on first use, from Internet Explorer's "Version" value in the registry; a page that
    /// IE6 cannot show puts a tip in its place when <see cref="is_ie6"/> answers true.
    /// </summary>
    public class WebControlInstance
    {
        private const string InternetExplorerKey = @"SOFTWARE\Microsoft\Internet Explorer";

        public static readonly WebControlInstance instance = new WebControlInstance(ReadInstalledVersion);

        private readonly Lazy<ie_version> version;

        /// <param name="readVersion">Gives the installed version text ("6.0.2900.5512"), or null when none is found.</param>
        public WebControlInstance(Func<string> readVersion)
        {
            version = new Lazy<ie_version>(() => ToIeVersion(readVersion()));
        }

        /// <summary>False also when the version is unknown.</summary>
        public bool is_ie6()
        {
            return version.Value == ie_version.ie6;
        }

        private static ie_version ToIeVersion(string text)
        {
            if (!Version.TryParse(text, out Version parsed))
            {
                return ie_version.unknow;
            }
            return parsed.Major == 6 ? ie_version.ie6 : ie_version.other;
        }

        private static string ReadInstalledVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InternetExplorerKey))
            {
                return key?.GetValue("Version") as string;
            }
        }
    }
}
