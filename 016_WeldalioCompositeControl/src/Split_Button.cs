/*
 * A horizontal panel that pairs a title text block with a transparent drop-down button showing an
 * arrow icon. The constructor uses the keyed UI text for the title when SetUIText succeeds and
 * falls back to the literal text otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 分割按钮，包含一个title和一个dropdownbutton
    /// </summary>
    public class Split_Button : StackPanel
    {
        /// <summary>
        /// A plain stored flag: nothing in this class reads it or changes the panel's look from it.
        /// </summary>
        private bool _is_selected;

        public bool is_selected
        {
            get { return _is_selected; }
            set { _is_selected = value; }
        }

        public TextBlock title = new TextBlock()
        {
            Padding = new Thickness(0, 0, 2, 0),
            FontSize = 12
        };

        public TransparentButton DropDownButton = new TransparentButton()
        {
            MinWidth = 16 // 缩小一些空间
        };

        /// <summary>
        /// 分割按钮
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="text_key">文本对应的key值，方便切换主题时改变文本</param>
        public Split_Button(string text, string text_key = "")
        {
            var icon = new WeldalioIcon("Geometry.DropDownArrow") { SizePattern = IconSizePattern.Normal };
            DropDownButton.Content = icon;

            Orientation = Orientation.Horizontal;
            Children.Add(title);
            Children.Add(DropDownButton);

            if (!title.SetUIText(text_key))
            {
                title.Text = text;
            }
        }
    }
}
