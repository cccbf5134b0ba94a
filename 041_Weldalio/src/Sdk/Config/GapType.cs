namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 显示级别
    /// </summary>
    public enum GapType
    {
        /// <summary>
        /// The display level as a plain number from 0 to 5.
        /// </summary>
        Gap0 = 0,
        Gap1 = 1,
        Gap2 = 2,
        Gap3 = 3,
        Gap4 = 4,
        Gap5 = 5,
        /// <summary>
        /// The names 063's gap menu gives the same levels (None hides the gaps).
        /// </summary>
        None = Gap0,
        One = Gap1,
        Two = Gap2,
        Three = Gap3,
        Four = Gap4,
        Five = Gap5,
    }
}
