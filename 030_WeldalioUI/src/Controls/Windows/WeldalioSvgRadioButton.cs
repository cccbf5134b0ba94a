using Weldalio.UI.Attach;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls.Windows
{
    /// <summary>
    /// SVG路径单选按钮
    /// </summary>
    public class WeldalioSvgRadioButton : RadioButton
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public WeldalioSvgRadioButton() => ContentControlExtension.SetStyleKey(this, "Weldalio.RadioButtonSvgStyle");

        /// <summary>
        /// 按钮大小
        /// </summary>
        public WidgetSize Size
        {
            // Write-only; forwards to the attached WidgetSize property that styles can read.
            set => SetValue(Weldalio.UI.Attach.WeldalioInfoElement.WidgetSizeProperty, value);
        }

        /// <summary>
        /// 样式键-<see cref="Style"/>
        /// </summary>
        public string StyleKey
        {
            set
            {
                // Null or empty keys are ignored, so the existing style key is kept.
                if (!string.IsNullOrEmpty(value))
                {
                    ContentControlExtension.SetStyleKey(this, value);
                }
            }
        }

        /// <summary>
        /// 几何键
        /// </summary>
        public string GeometryKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A dynamic resource reference, so the geometry follows theme or resource
                    // dictionary changes.
                    SetResourceReference(WeldalioIconElement.GeometryProperty, value);
                }
            }
        }

        /// <summary>
        /// 图标拉伸：<see cref="Stretch"/>
        /// </summary>
        public Stretch IconStretch
        {
            get => (Stretch)GetValue(WeldalioIconElement.StretchProperty);
            set => SetValue(WeldalioIconElement.StretchProperty, value);
        }

        /// <summary>
        /// 图标宽度：<see cref="double"/>
        /// </summary>
        public double IconWidth
        {
            get => (double)GetValue(WeldalioIconElement.WidthProperty);
            set => SetValue(WeldalioIconElement.WidthProperty, value);
        }

        /// <summary>
        /// 图标高度：<see cref="double"/>
        /// </summary>
        public double IconHeight
        {
            get => (double)GetValue(WeldalioIconElement.HeightProperty);
            set => SetValue(WeldalioIconElement.HeightProperty, value);
        }
    }

    public class WeldalioSvgToggleButton : WeldalioSvgCustomButton
    {
        /// <summary>
        /// This sets the StyleKey member of WeldalioSvgCustomButton, not the property on the radio
        /// button above.
        /// </summary>
        public WeldalioSvgToggleButton() => StyleKey = "Weldalio.TextButtonStyle";
    }
}
