using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>A plain GET through the core's shared HTTP client (Core.Globals).</summary>
        public static Task<string> GlobalHttpGetStringAsync(string url) => Core.Globals.HttpGetStringAsync(url);

        /// <summary>The stock-pick search page of a question (the limit-up/down reason tags ask it): the question follows "w=".</summary>
        public static string GetLimitUrl(string pram) => WeldalioHttpUrl.GetLimitUrlB2CUrl + System.Uri.EscapeDataString(pram);
    }
}
