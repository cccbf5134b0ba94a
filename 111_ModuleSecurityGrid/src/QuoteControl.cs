/*
 * Holds the value converters and helper brushes the security grid uses to draw its cells.
 * background_color_converter passes a cell's own background brush through to the binding and falls
 * back to transparent; cell_text_converter passes the cell's value through and falls back to "--".
 * The static Get_Rise_Brush and Get_fall_Brush helpers each build a brush that shows the rise or
 * fall flash color and then drops to transparent. All brushes from one helper share a single
 * lazily created ColorAnimation. RefrenceTextBlock is a TextBlock whose foreground comes from the
 * "Brush.Macro" theme key.
 */
using System;
using System.Windows;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;

namespace Module.SecurityGrid
{
    public class background_color_converter : IValueConverter
    {
        /// <summary>
        /// The flash colors are read from the theme once, when the type is initialized, so a later
        /// theme change does not update them.
        /// </summary>
        public static Color m_color_ascend = Theme.ResourceColor("Color.FlashRise");
        public static Color m_color_decend = Theme.ResourceColor("Color.FlashFall");
        public static Color m_color_default = Colors.Transparent;

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any input that is not a CellData, null included, is drawn with a transparent
            // background rather than failing the binding.
            if (!(value is CellData))
            {
                return Brushes.Transparent;
            }
            CellData temp = value as CellData;
            if (temp.background == null)
            {
                return Brushes.Transparent;
            }
            else
            {
                return temp.background;
            }

        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Created on first use and then shared by every brush returned from Get_Rise_Brush.
        /// </summary>
        public static ColorAnimation m_rise_color_animation = null;

        public static ColorAnimation get_rise_animation()
        {
            if (m_rise_color_animation == null)
            {
                // A zero Duration with a 1000 ms BeginTime makes the brush hold the flash color
                // for one second and then jump straight to transparent, with no fade.
                m_rise_color_animation = new ColorAnimation()
                {
                    From = m_color_ascend,
                    To = m_color_default,
                    Duration = new Duration(TimeSpan.FromMilliseconds(0)),
                    BeginTime = TimeSpan.FromMilliseconds(1000)
                };
            }

            return m_rise_color_animation;
        }

        public static ColorAnimation m_fall_color_animation = null;

        public static ColorAnimation get_fall_animation()
        {
            if (m_fall_color_animation == null)
            {
                // Built the same way as the rise animation: the fall color is held for one second
                // and then switches to transparent.
                m_fall_color_animation = new ColorAnimation()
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
        /// A new brush is made on each call so that each cell runs its own flash, while the
        /// animation timeline itself is shared.
        /// </summary>
        public static Brush Get_Rise_Brush()
        {
            SolidColorBrush rise_brush = new SolidColorBrush()
            {
                Color = m_color_ascend
            };

            ColorAnimation rise_color_animation = get_rise_animation();
            rise_brush.BeginAnimation(SolidColorBrush.ColorProperty, rise_color_animation);
            return rise_brush;
        }

        public static Brush Get_fall_Brush()
        {
            SolidColorBrush fall_brush = new SolidColorBrush()
            {
                Color = m_color_decend
            };

            ColorAnimation fall_color_animation = get_fall_animation();
            fall_brush.BeginAnimation(SolidColorBrush.ColorProperty, fall_color_animation);
            return fall_brush;
        }
    }


    public class RefrenceTextBlock : TextBlock
    {
        public RefrenceTextBlock()
        {
            this.SetForegroundKey("Brush.Macro");
        }
    }


    public class cell_text_converter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-CellData input, null included, is shown as "--" instead of an empty cell.
            if (!(value is CellData))
            {
                return "--";
            }
            return (value as CellData).value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
