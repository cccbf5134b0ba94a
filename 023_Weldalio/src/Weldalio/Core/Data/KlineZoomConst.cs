/*
 * Defines two zoom names, "normal" and "small", as string constants.
 */
namespace Weldalio.Core.Data
{
    public static class KlineZoomConst
    {
        public const string NORMAL = "normal";
        public const string SMALL = "small";
    }
}
