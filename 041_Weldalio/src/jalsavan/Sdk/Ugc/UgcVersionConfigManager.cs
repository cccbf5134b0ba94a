using System.Collections.Generic;

namespace Jalsavan.Sdk.Ugc
{
    /// <summary>
    /// The version of each cloud-settings module that the signed-in user's copy holds (0 for none),
    /// kept in the user configuration store, so that an upload names the version it changes and a
    /// newer copy on the server is taken.
    /// </summary>
    public class UgcVersionConfigManager
    {
        public static UgcVersionConfigManager Instance { get; } = new UgcVersionConfigManager();

        /// <summary>The stored model: versions by user, business type and module.</summary>
        public class UgcVersionConfig
        {
            public Dictionary<string, int> Versions { get; set; } = new Dictionary<string, int>();
        }

        private static string KeyOf(string bizType, string module)
        {
            return Weldalio.Sdk.Helpers.GetCurUserName() + "/" + bizType + "/" + module;
        }

        public int GetVersion(string bizType, string module)
        {
            return AppService.ConfigAccessor.Get<UgcVersionConfig>().Versions.TryGetValue(KeyOf(bizType, module), out var version) ? version : 0;
        }

        public void SetVersion(string bizType, string module, int version)
        {
            var config = AppService.ConfigAccessor.Get<UgcVersionConfig>();
            config.Versions[KeyOf(bizType, module)] = version;
            AppService.ConfigAccessor.Set(config);
        }
    }
}
