using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>A plain GET through the core's shared HTTP client (Core.Globals).</summary>
        public static Task<string> GlobalHttpGetStringAsync(string url) => Core.Globals.HttpGetStringAsync(url);
    }
}
