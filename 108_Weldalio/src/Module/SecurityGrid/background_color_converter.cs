/*
 * Converters and a text block for security grid cells. background_color_converter turns a CellData
 * into its background brush, and it also builds flash brushes for rises and falls that hold a
 * theme colour for one second and then become transparent. cell_text_converter passes a CellData
 * through unchanged and shows a placeholder for anything else. RefrenceTextBlock is a TextBlock
 * with a themed foreground.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
    public class background_color_converter : IValueConverter
        {
        /// <summary>
        /// The flash colours are copied from theme resources once, when the type is first
        /// initialized, so later changes to those resources do not reach these fields or the cached
        /// animations.
        /// </summary>
        public static Color m_color_ascend = Theme.ResourceColor("Color.FlashRise");
        public static Color m_color_decend = Theme.ResourceColor("Color.FlashFall");
        public static Color m_color_default = Colors.Transparent;
        public static ColorAnimation m_rise_color_animation = null;
        public static ColorAnimation m_fall_color_animation = null;
        /// <summary>
        /// Returns the cell's own background brush, or a transparent brush when the background is
        /// null or the value is not CellData.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
            CellData cell;

            if ((cell = value as CellData) != null)
                {
                return cell.background == null ? Brushes.Transparent:cell.background;
                }
            return Brushes.Transparent;
            }

        /// <summary>
        /// Lazily creates one shared animation. A zero duration that starts after 1000 ms keeps the
        /// rise colour for one second and then switches straight to transparent, with no fade.
        /// </summary>
        public static ColorAnimation get_rise_animation()
            {
            if (m_rise_color_animation == null)
                {
                m_rise_color_animation = new ColorAnimation
                {
                    From = m_color_ascend,
                    To = m_color_default,
                    Duration = new Duration(TimeSpan.FromMilliseconds(0)),
                    BeginTime = TimeSpan.FromMilliseconds(1000)
                };
                }
            return m_rise_color_animation;
            }
        /// <summary>
        /// Same pattern as the rise animation, using the fall colour.
        /// </summary>
        public static ColorAnimation get_fall_animation()
            {
            if (m_fall_color_animation == null)
                {
                m_fall_color_animation = new ColorAnimation
                    {
                    From = m_color_decend,
                    To = m_color_default,
                    Duration = new Duration(TimeSpan.FromMilliseconds(0)),
                    BeginTime = TimeSpan.FromMilliseconds(1000)
                    };
                }
            return m_fall_color_animation;
            }
        /// <summary>
        /// Each call makes a new brush that starts at the rise colour and runs the shared
        /// animation, so every flashed cell gets its own brush and animation clock.
        /// </summary>
        public static Brush Get_Rise_Brush()
            {
            SolidColorBrush b = new SolidColorBrush { Color = m_color_ascend };
            b.BeginAnimation(SolidColorBrush.ColorProperty, get_rise_animation());
            return b;
            }
        public static Brush Get_fall_Brush()
            {
            SolidColorBrush b = new SolidColorBrush { Color = m_color_decend };
            b.BeginAnimation(SolidColorBrush.ColorProperty, get_fall_animation());
            return b;
            }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
            return value;
            }
        }
    public class RefrenceTextBlock : TextBlock
    {
        public RefrenceTextBlock()
        {
            this.SetForegroundKey(BrushKeys.DataMacro);
        }
    }
    public class cell_text_converter : IValueConverter
        {
        /// <summary>
        /// Returns the CellData object itself, not a string, so the binding target receives the
        /// whole cell; any other value shows "--".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
            CellData cell;

            if ((cell = value as CellData) != null)
                {
                return cell;
                }
            return "--";
            }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
            return value;
            }
        }
    }
