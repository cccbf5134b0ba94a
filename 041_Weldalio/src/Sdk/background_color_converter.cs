/*
 * Supplies cell background brushes: a converter that returns a CellData's background, plus shared
 * red and green flash brushes. Each flash brush starts at its theme colour and runs a zero-length
 * animation that begins after 1000 ms. The brush therefore holds the colour for one second and
 * then jumps to transparent. The two animations are built once and cached in static fields. A
 * brush is rebuilt when its colour reads back as transparent, so a caller gets a new flash only
 * after the previous one has ended.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using GalvoLin;
using Weldalio.Util;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using Weldalio.Core.Protocols;
using System.Windows.Media.Animation;
using Weldalio.Sdk.LineUp;

namespace Weldalio.Sdk
{
    public class background_color_converter : IValueConverter
    {
        public static Color m_color_default = Colors.Transparent;
        public static ColorAnimation m_rise_color_animation = null;//Background涨幅动画
        public static ColorAnimation m_fall_color_animation = null;//Background跌幅动画

        static SolidColorBrush RiseBackgroundBrush;
        static SolidColorBrush FallBackgroundBrush;
        /// <summary>
        /// Anything that is not a CellData, including null, and a CellData with no background both
        /// give a transparent brush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CellData cell_data = value as CellData;
            if (cell_data != null)
            {
                if (cell_data.background != null)
                {
                    return cell_data.background;
                }
                return Brushes.Transparent;
            }
            return Brushes.Transparent;
        }
        /// <summary>
        /// Returns the value unchanged; no conversion back to CellData is made.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }


        //获取Background涨幅动画，静态化，一个进程只创建一个动画
        public static ColorAnimation get_rise_animation()
        {
            // The theme colour is read only when the animation is first built, so later theme
            // changes do not alter the cached animation.
            if (null == m_rise_color_animation)
            {
                ColorAnimation color_animation = new ColorAnimation()
                {
                    From = Theme.SolidColorBrushes[BrushKeys.Red3].Color,
                    To = m_color_default,
                    Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(0)),
                    BeginTime = TimeSpan.FromMilliseconds(1000)
                };

                m_rise_color_animation = color_animation;
            }

            return m_rise_color_animation;
        }


        //获取Background跌幅动画，静态化，一个进程只创建一个动画
        public static ColorAnimation get_fall_animation()
        {
            if (null == m_fall_color_animation)
            {
                ColorAnimation color_animation = new ColorAnimation()
                {
                    From = Theme.SolidColorBrushes[BrushKeys.Green3].Color,
                    To = m_color_default,
                    Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(0)),
                    BeginTime = TimeSpan.FromMilliseconds(1000)
                };

                m_fall_color_animation = color_animation;
            }

            return m_fall_color_animation;
        }

        public static Brush Get_Rise_Brush()
        {
            // The animation holds its end value, so once the second has passed the brush's Color
            // reads as transparent. That triggers a new red brush and a restarted animation. Until
            // then, every caller shares the brush that is still flashing.
            if (RiseBackgroundBrush == null || RiseBackgroundBrush.Color.Equals(m_color_default))
            {
                RiseBackgroundBrush = new SolidColorBrush()
                {
                    Color = Theme.SolidColorBrushes[BrushKeys.Red3].Color
                };
                RiseBackgroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, get_rise_animation());
            }
            return RiseBackgroundBrush;
        }

        public static Brush Get_fall_Brush()
        {
            // Works like the rise brush, using the green theme colour and the fall animation.
            if (FallBackgroundBrush == null || FallBackgroundBrush.Color.Equals(m_color_default))
            {
                FallBackgroundBrush = new SolidColorBrush()
                {
                    Color = Theme.SolidColorBrushes[BrushKeys.Green3].Color
                };
                FallBackgroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, get_fall_animation());
            }
            return FallBackgroundBrush;
        }
    }
}
