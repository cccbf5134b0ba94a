/*
 * Shows one security as a clickable row, with its localized name on the left and, on the right,
 * either an add icon or an "already added" text, depending on IsMinsImge. The OverlapSecuritiy it
 * was built from is kept in Tag so owners can read it back. A left press anywhere in the row is
 * passed to the optional handler, with the row itself as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.Controls
{
    public class NewDataItemPanel : UserControl
    {
        #region 字段

        /// <summary>
        /// May be null, in which case presses on the row do nothing.
        /// </summary>
        private readonly RoutedEventHandler _clickHandler;
        private readonly WeldalioIcon _addimage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");
        private readonly Label _imgLab = new Label { Margin = new Thickness(0, 0, 15, 0), VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
        private readonly string _displayName = string.Empty;
        private readonly TextBlock _nameTxt = new TextBlock();
        private readonly TextBlock _addTxt = new TextBlock { Margin = new Thickness(0, 0, 15, 0) };
        private bool _isMinsImge;

        #endregion 字段

        #region 属性

        /// <summary>
        /// True shows the 已添加 text and hides the icon, and false does the reverse. Until it is set,
        /// both elements stay visible.
        /// </summary>
        public bool IsMinsImge
        {
            get => _isMinsImge;
            set
            {
                _addTxt.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _imgLab.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                _isMinsImge = value;
            }
        }

        #endregion 属性

        #region 构造函数

        public NewDataItemPanel(OverlapSecuritiy sec, RoutedEventHandler handler = null)
        {
            _displayName = sec.SecurityName;
            VerticalAlignment = VerticalAlignment.Center;
            var panel = new DockPanel { LastChildFill = false };
            _clickHandler = handler;
            _addimage.HorizontalAlignment = HorizontalAlignment.Right;
            _addimage.HorizontalContentAlignment = HorizontalAlignment.Right;
            _imgLab.HorizontalContentAlignment = HorizontalAlignment.Right;
            _imgLab.Content = _addimage;
            // Both are docked right in the order they were added, so _addTxt sits at the far right
            // and _imgLab sits to its left. LastChildFill is false, so _imgLab does not stretch.
            DockPanel.SetDock(_addTxt, Dock.Right);
            DockPanel.SetDock(_imgLab, Dock.Right);
            Tag = sec;

            DockPanel.SetDock(_nameTxt, Dock.Left);
            panel.Children.Add(_nameTxt);
            panel.Children.Add(_addTxt);
            panel.Children.Add(_imgLab);
            // A preview (tunneling) event, so the press is seen even when a child element handles
            // it.
            PreviewMouseLeftButtonDown += DoHandler;
            // The texts are looked up on every Loaded, so the current language is applied each
            // time the row is loaded again.
            Loaded += (sender, e) =>
            {
                Width = 180;
                _nameTxt.Text = Languages.GetCurrentLanguageText(_displayName);
                _addTxt.Text = Languages.GetCurrentLanguageText("已添加");
            };
            this.SetBackgroundKey(BrushKeys.Transparent);
            Content = panel;
        }

        private void DoHandler(object sende, MouseEventArgs e)
        {
            // Sends this panel as the sender, not the element that was clicked, so receivers can
            // cast it and read Tag and IsMinsImge.
            _clickHandler?.Invoke(this, e);
        }

        #endregion 构造函数
    }
}
