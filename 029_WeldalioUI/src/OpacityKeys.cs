/*
 * Exposes ten fixed opacity levels as static doubles from 0 to 0.9, where OpacityN is N tenths;
 * there is no level for 1.0.
 */
namespace Weldalio.UI
{

    /// <summary>
    /// All the opacities definition
    /// </summary>
    public sealed class OpacityKeys
    {
        private OpacityKeys()
        {
        }
        /// <summary>
        /// Fully transparent.
        /// </summary>
        public static double Opacity0 { get; } = 0;

        public static double Opacity1 { get; } = 0.1;

        public static double Opacity2 { get; } = 0.2;

        public static double Opacity3 { get; } = 0.3;

        public static double Opacity4 { get; } = 0.4;

        public static double Opacity5 { get; } = 0.5;

        public static double Opacity6 { get; } = 0.6;

        public static double Opacity7 { get; } = 0.7;

        public static double Opacity8 { get; } = 0.8;

        public static double Opacity9 { get; } = 0.9;
    }
}
