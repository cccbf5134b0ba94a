using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The market label a security is shown with (the keyboard elf's and status board's items):
    /// its market's short prompt, or the caller's default (the name the server sent) where the
    /// market has none or the security is bad.
    /// </summary>
    public static class SecurityToMarketExtension
    {
        public static string GetMarketName(this Security security, string defaultMarketName = "")
        {
            if (Security.IsNullOrBad(security))
            {
                return defaultMarketName;
            }
            var prompt = security.Market.Info?.ShortPrompt?.Zh_Cn;
            return string.IsNullOrEmpty(prompt) ? defaultMarketName : prompt;
        }
    }
}
