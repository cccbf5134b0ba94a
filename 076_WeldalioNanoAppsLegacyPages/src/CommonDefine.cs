using Domain.Shared.Const;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The addresses of the information page's web tabs (ask-search, the news combination, breaking
    /// news, flash news, research reports): settings, read from the "InformationPage" section of
    /// workspace/appsettings.json (ConfigurationManager); empty until that is loaded.
    /// </summary>
    public static class CommonDefine
    {
        private static string Setting(string key) => ConfigurationManager.Instance.Configuration?["InformationPage:" + key] ?? string.Empty;

        public static string raw_url_to_jump_iwencai_api => Setting("Iwencai");

        public static string raw_url_to_jump_choice_news_combination_api => Setting("NewsCombination");

        public static string raw_url_to_jump_normevik_api => Setting("BreakingNews");

        public static string raw_url_to_jump_choice_news_api => Setting("FlashNews");

        public static string raw_url_to_jump_reseport_macro_strategic_api => Setting("ResearchReport");
    }
}
