using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.Core.Tooltips
{
    /// <summary>
    /// Configuration settings for the tooltip service.
    /// </summary>
    public class TooltipSettings
    {
        /// <summary>
        /// Gets or sets whether tooltips are enabled.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets the default tooltip mode.
        /// </summary>
        public TooltipMode DefaultMode { get; set; } = TooltipMode.Auto;

        /// <summary>
        /// Gets or sets whether to only show tooltips for truncated text.
        /// </summary>
        public bool OnlyForTruncatedText { get; set; } = true;

        /// <summary>
        /// Gets or sets the delay before showing a tooltip in milliseconds.
        /// </summary>
        public int ShowDelayMs { get; set; } = 500;

        /// <summary>
        /// Gets or sets the duration before hiding a tooltip in milliseconds.
        /// </summary>
        public int AutoHideMs { get; set; } = 0;

        /// <summary>
        /// Gets or sets the delay before hiding a tooltip in milliseconds.
        /// </summary>
        public int HideDelayMs { get; set; } = 100;

        /// <summary>
        /// Gets or sets the offset from the mouse position.
        /// </summary>
        public Point MouseOffset { get; set; } = new Point(5, 5);

        /// <summary>
        /// Gets or sets whether the tooltip should follow the mouse.
        /// </summary>
        public bool FollowMouse { get; set; } = true;

        /// <summary>
        /// Gets or sets how the tooltip should handle screen boundaries.
        /// </summary>
        public TooltipBoundsCheckMode BoundsCheckMode { get; set; } = TooltipBoundsCheckMode.Screen;

        /// <summary>
        /// Gets or sets the tooltip appearance settings.
        /// </summary>
        public TooltipStyle TooltipStyle { get; set; } = new TooltipStyle();

        /// <summary>
        /// Gets or sets whether animations are enabled for tooltips.
        /// </summary>
        public bool EnableAnimation { get; set; } = true;

        /// <summary>
        /// Gets or sets the fade-in animation duration in milliseconds.
        /// </summary>
        public int FadeInDurationMs { get; set; } = 200;

        /// <summary>
        /// Gets or sets the fade-out animation duration in milliseconds.
        /// </summary>
        public int FadeOutDurationMs { get; set; } = 150;

        /// <summary>
        /// Gets or sets the maximum number of cached tooltip entries.
        /// </summary>
        public int MaxCacheSize { get; set; } = 500;

        /// <summary>
        /// Gets or sets the interval for cache cleanup operations.
        /// </summary>
        public int CacheCleanupIntervalMs { get; set; } = 30000;

        /// <summary>
        /// Gets or sets whether to enable performance optimizations.
        /// </summary>
        public bool EnablePerformanceMode { get; set; } = false;

        /// <summary>
        /// Creates default tooltip settings.
        /// </summary>
        /// <returns>Default tooltip settings.</returns>
        public static TooltipSettings CreateDefault()
        {
            // Gives the same result as the parameterless constructor: tooltips are on, shown only
            // for truncated text, after 500 ms, with 200 ms fades in and 150 ms fades out.
            return new TooltipSettings();
        }

        /// <summary>
        /// Creates tooltip settings optimized for high performance scenarios.
        /// </summary>
        /// <returns>High-performance tooltip settings.</returns>
        public static TooltipSettings CreateHighPerformance()
        {
            // Only the listed properties change; everything else, including FadeInDurationMs,
            // FadeOutDurationMs and the shared style, keeps the values from the property
            // initialisers. FadeInDurationMs and FadeOutDurationMs stay at 200 and 150, but
            // nothing is faded because EnableAnimation is false.
            return new TooltipSettings
            {
                ShowDelayMs = 800, // Longer delay to reduce frequency
                EnableAnimation = false, // Disable animations for better performance
                EnablePerformanceMode = true,
                MaxCacheSize = 200, // Smaller cache
                OnlyForTruncatedText = true // Only show for truncated text to reduce calls
            };
        }

        /// <summary>
        /// Creates tooltip settings with instant display (no delay).
        /// </summary>
        /// <returns>Instant tooltip settings.</returns>
        public static TooltipSettings CreateInstant()
        {
            // Leaves EnableAnimation on, so fades still run, only shorter. Each preset call builds
            // a new instance with its own TooltipStyle, so changing one never changes another.
            return new TooltipSettings
            {
                ShowDelayMs = 0,
                HideDelayMs = 50,
                FadeInDurationMs = 100,
                FadeOutDurationMs = 100
            };
        }
    }

    /// <summary>
    /// Defines tooltip appearance and behavior settings.
    /// </summary>
    public class TooltipStyle
    {
        /// <summary>
        /// Gets or sets the tooltip background color.
        /// </summary>
        public Brush Background { get; set; } = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1];

        /// <summary>
        /// Gets or sets the tooltip border color.
        /// </summary>
        public Brush BorderBrush { get; set; } = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.L1];

        /// <summary>
        /// Gets or sets the tooltip text color.
        /// </summary>
        public Brush Foreground { get; set; } = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Gray8];

        /// <summary>
        /// Gets or sets the tooltip font family.
        /// </summary>
        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");

        /// <summary>
        /// Gets or sets the tooltip font size.
        /// </summary>
        public double FontSize { get; set; } = 12;

        /// <summary>
        /// Gets or sets the tooltip font weight.
        /// </summary>
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;

        /// <summary>
        /// Gets or sets the tooltip padding.
        /// </summary>
        public Thickness Padding { get; set; } = new Thickness(8, 4, 8, 4);

        /// <summary>
        /// Gets or sets the tooltip border thickness.
        /// </summary>
        public Thickness BorderThickness { get; set; } = new Thickness(1);

        /// <summary>
        /// Gets or sets the tooltip corner radius.
        /// </summary>
        public CornerRadius CornerRadius { get; set; } = new CornerRadius(3);

        /// <summary>
        /// Gets or sets the maximum width of the tooltip.
        /// </summary>
        public double MaxWidth { get; set; } = 400;

        /// <summary>
        /// Gets or sets the maximum height of the tooltip.
        /// </summary>
        public double MaxHeight { get; set; } = 300;

        /// <summary>
        /// Gets or sets the text wrapping mode for tooltip content.
        /// </summary>
        public TextWrapping TextWrapping { get; set; } = TextWrapping.Wrap;

        /// <summary>
        /// Gets or sets whether the tooltip should have a drop shadow.
        /// </summary>
        public bool HasDropShadow { get; set; } = true;

        /// <summary>
        /// Gets or sets the drop shadow color.
        /// </summary>
        public Color ShadowColor { get; set; } = Color.FromArgb(100, 0, 0, 0);

        /// <summary>
        /// Gets or sets the drop shadow offset.
        /// </summary>
        public Point ShadowOffset { get; set; } = new Point(2, 2);

        /// <summary>
        /// Gets or sets the drop shadow blur radius.
        /// </summary>
        public double ShadowBlurRadius { get; set; } = 4;

        /// <summary>
        /// Gets or sets whether tooltip appearance animations are enabled.
        /// </summary>
        public bool EnableAnimation { get; set; } = true;

        /// <summary>
        /// Gets or sets the auto-hide duration in milliseconds.
        /// </summary>
        public int AutoHideMs { get; set; } = 0;

        /// <summary>
        /// Creates default tooltip style.
        /// </summary>
        /// <returns>Default tooltip style.</returns>
        public static TooltipStyle CreateDefault()
        {
            // Background, BorderBrush and Foreground are read from the shared theme brush table
            // each time a style is built, so the returned colours follow whatever that table holds
            // at that moment.
            return new TooltipStyle();
        }

        /// <summary>
        /// Creates a dark theme tooltip style.
        /// </summary>
        /// <returns>Dark theme tooltip style.</returns>
        public static TooltipStyle CreateDarkTheme()
        {
            // Only the colours are replaced; padding, font, corner radius and shadow geometry keep
            // their defaults. The background alpha of 240 out of 255 leaves it slightly
            // see-through, and the shadow alpha rises from 100 to 150 so it shows against the
            // darker background.
            return new TooltipStyle
            {
                Background = new SolidColorBrush(Color.FromArgb(240, 45, 45, 48)),
                Foreground = new SolidColorBrush(Colors.White),
                BorderBrush = new SolidColorBrush(Color.FromRgb(85, 85, 85)),
                ShadowColor = Color.FromArgb(150, 0, 0, 0)
            };
        }

        /// <summary>
        /// Creates a minimal tooltip style.
        /// </summary>
        /// <returns>Minimal tooltip style.</returns>
        public static TooltipStyle CreateMinimal()
        {
            // A CornerRadius of 0 and HasDropShadow set to false give square corners with no
            // shadow. BorderThickness is set to 1, which matches the default, so only the corners,
            // shadow, padding and colours actually change. Padding shrinks from 8,4 to 6,3 for a
            // tighter box, and Foreground keeps the theme brush.
            return new TooltipStyle
            {
                Background = new SolidColorBrush(Colors.White),
                BorderBrush = new SolidColorBrush(Color.FromRgb(200, 200, 200)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(0),
                HasDropShadow = false,
                Padding = new Thickness(6, 3, 6, 3)
            };
        }
    }
}
