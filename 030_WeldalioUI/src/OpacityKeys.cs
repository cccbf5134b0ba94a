namespace Weldalio.UI
{
    /// <summary>
    /// Fixed opacity steps from 0 to 0.9 in steps of 0.1. These are values, not resource keys, and
    /// there is no step for fully opaque (1.0). For example, Opacity3 is 0.3, which lets 30% of the
    /// element show.
    /// </summary>
    public static class OpacityKeys
    {
        /// <summary>
        /// 透明度为0： 完全透明
        /// </summary>
        public const double Opacity0 = 0;

        /// <summary>
        /// 透明度为： 0.1
        /// </summary>
        public const double Opacity1 = 0.1;

        /// <summary>
        /// 透明度为： 0.2
        /// </summary>
        public const double Opacity2 = 0.2;

        /// <summary>
        /// 透明度为： 0.3
        /// </summary>
        public const double Opacity3 = 0.3;

        /// <summary>
        /// 透明度为： 0.4
        /// </summary>
        public const double Opacity4 = 0.4;

        /// <summary>
        /// 透明度为： 0.5
        /// </summary>
        public const double Opacity5 = 0.5;

        /// <summary>
        /// 透明度为： 0.6
        /// </summary>
        public const double Opacity6 = 0.6;

        /// <summary>
        /// 透明度为： 0.7
        /// </summary>
        public const double Opacity7 = 0.7;

        /// <summary>
        /// 透明度为： 0.8
        /// </summary>
        public const double Opacity8 = 0.8;

        /// <summary>
        /// 透明度为： 0.9
        /// </summary>
        public const double Opacity9 = 0.9;
    }
}
