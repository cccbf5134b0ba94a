/*
 * Attaches a rounded, theme-colored tooltip to an element through ToolTipService. The text sits in
 * a TextBlock whose maximum width is the measured width of 24 wide CJK characters at 12 px, so a
 * short text stays on one line and a longer one wraps. A Border draws the background, the outline
 * and the corners. The ToolTip itself gets a template made only of a ContentPresenter, so none of
 * its default chrome is drawn.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 提供 Claw 样式的工具提示。
    /// </summary>
    public static class ClawToolTipHelper
    {
        /// <summary>
        /// This is the number of full-width characters that fit on one line before the text wraps.
        /// </summary>
        private const int MaxCharsPerLine = 24;
        private const double FontSize = 12;

        /// <summary>
        /// These theme brush keys are resolved through the BorderExtension and TextBlockExtension
        /// helpers, not as fixed brushes.
        /// </summary>
        private static readonly string BorderKey = BrushKeys.L5;
        private static readonly string BackgroundKey = BrushKeys.Gray2;
        private static readonly string ForegroundKey = BrushKeys.Gray8;

        /// <summary>
        /// WPF uses the first family in this comma-separated list that is installed and falls back
        /// to the next one.
        /// </summary>
        private static readonly FontFamily DefaultFontFamily =
            new FontFamily("Microsoft YaHei UI, Segoe UI");

        private const double CornerRadius = 6;
        private const double PaddingValue = 6;

        /// <summary>
        /// 创建并附加 Claw ToolTip。
        /// </summary>
        /// <param name="target">目标控件。</param>
        /// <param name="tipKey">提示内容键值。</param>
        /// <param name="tipContent">提示内容。</param>
        /// <param name="delayTime">显示延迟时间。</param>
        public static void SetToolTip(FrameworkElement target, string tipKey, string tipContent, int delayTime = 300)
        {
            // Returning early leaves any tooltip already on the target untouched.
            if (target == null || (string.IsNullOrEmpty(tipKey) && string.IsNullOrEmpty(tipContent)))
            {
                return;
            }
            
            /*
             为了实现较为稳定的单行 ToolTip 内容区域，用最大字符数计算文本的最大宽度,
             然后通过自定义样式实现 ToolTip 的圆角和背景颜色。
             */

            var typeface = new Typeface(DefaultFontFamily, FontStyles.Normal, FontWeights.Normal,
                FontStretches.Normal);
            
            // The width is measured against the target's own DPI, so the limit matches the screen
            // where the target is shown.
            var emTextMaxWidth = MeasureMaxWidth(target, typeface, FontSize, MaxCharsPerLine);

            // 文本内容
            // 按最大字符数设置 ToolTip 的最大宽度，保证 ToolTip 尽可能显示为一行内容
            var textBlock = new TextBlock
            {
                FontSize = FontSize,
                FontFamily = DefaultFontFamily,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = emTextMaxWidth,
            };
            
            if (!string.IsNullOrEmpty(tipKey))
            {
                TextBlockExtension.SetTextKey(textBlock, tipKey);
            }

            // When both a key and literal content are given, Text is assigned after the key has
            // been attached.
            if (!string.IsNullOrEmpty(tipContent))
            {
                textBlock.Text = tipContent;
            }

            TextBlockExtension.SetForegroundKey(textBlock, ForegroundKey);

            // 圆角边框，实现自定义样式（圆角和背景）
            var border = new Border
            {
                CornerRadius = new CornerRadius(CornerRadius),
                Padding = new Thickness(PaddingValue),
                BorderThickness = new Thickness(1),
                Child = textBlock
            };
            BorderExtension.SetBackgroundKey(border, BackgroundKey);
            BorderExtension.SetBorderBrushKey(border, BorderKey);

            // 透明 ToolTip 宿主：外部不绘制任何背景和默认 ToolTip 样式。
            // 由内部 Border 负责显示圆角和背景。
            var toolTip = new ToolTip
            {
                Content = border,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                HasDropShadow = false,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                Template = BuildTransparentTemplate(),
            };

            // The tip stays up to 30000 ms, which is 30 seconds. With a between-show delay of 0,
            // moving to another element that has a tooltip shows it at once. delayTime, 300 ms by
            // default, only applies to the first show.
            ToolTipService.SetToolTip(target, toolTip);
            ToolTipService.SetInitialShowDelay(target, delayTime);
            ToolTipService.SetShowDuration(target, 30000);
            ToolTipService.SetBetweenShowDelay(target, 0);
        }

        /// <summary>
        /// 返回显示指定字符数的一行文本所需的最大宽度。
        /// </summary>
        private static double MeasureMaxWidth(Visual visual, Typeface typeface, double fontSize,
            int charCount)
        {
            var presentationSource = PresentationSource.FromVisual(visual);
            double pixelsPerDip;
            // TransformToDevice.M11 is the horizontal device-pixel scale, for example 1.5 at 150%.
            // When the visual is not yet connected to a presentation source, GetDpi supplies the
            // same factor.
            if (presentationSource?.CompositionTarget != null)
            {
                var transformToDevice = presentationSource.CompositionTarget.TransformToDevice;
                pixelsPerDip = transformToDevice.M11;
            }
            else
            {
                var dpi = VisualTreeHelper.GetDpi(visual);
                pixelsPerDip = dpi.PixelsPerDip;
            }

            // The measured string is charCount copies of one full-width CJK character, so the
            // result is the width of that many wide glyphs.
            var ft = new FormattedText(
                new string('测', charCount),
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                typeface,
                fontSize,
                Brushes.Black,
                pixelsPerDip);

            // Ceiling rounds up, for example from 287.2 to 288, so the last character is never
            // pushed onto a second line.
            return Math.Ceiling(ft.WidthIncludingTrailingWhitespace);
        }
        
        private static ControlTemplate BuildTransparentTemplate()
        {
            // A template made only of a ContentPresenter draws the Border content and nothing of
            // the ToolTip's own background or outline.
            var factory = new FrameworkElementFactory(typeof(ContentPresenter));
            var template = new ControlTemplate(typeof(ToolTip)) { VisualTree = factory };
            return template;
        }
    }
}
