using System;
using System.IO;
using Domain.Shared.Const;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The addresses of the information page's web tabs (ask-search, the news combination, breaking
    /// news, flash news, research reports): settings, read from the "InformationPage" section of
    /// workspace/appsettings.json beside the program (ConfigurationManager, loaded here when nothing
    /// loaded it yet); empty where the file lacks them.
    /// </summary>
    public static class CommonDefine
    {
        private static string Setting(string key)
        {
            var manager = ConfigurationManager.Instance;
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "appsettings.json");
            if (manager.Configuration == null && File.Exists(path))
            {
                manager.Init(null, false, path);
            }
            return manager.Configuration?["InformationPage:" + key] ?? string.Empty;
        }

        public static string raw_url_to_jump_iwencai_api => Setting("Iwencai");

        public static string raw_url_to_jump_choice_news_combination_api => Setting("NewsCombination");

        public static string raw_url_to_jump_normevik_api => Setting("BreakingNews");

        public static string raw_url_to_jump_choice_news_api => Setting("FlashNews");

        public static string raw_url_to_jump_reseport_macro_strategic_api => Setting("ResearchReport");
    }
}
