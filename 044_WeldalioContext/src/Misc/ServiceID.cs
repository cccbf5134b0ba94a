/*
 * Compile-time service number constants; changing one requires rebuilding any assembly that reads
 * it.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 服务编号
    /// </summary>
    public static class ServiceID
    {
        public const int AITopBottom = 297;
        public const int MainCapital = 327;
        public const int MagicWave = 115;
        public const int Level2 = 221;
    }
}
