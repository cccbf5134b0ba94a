/*
 * Draws one row for an OverlapSecuritiy: the name on the left and, on the right, either an add
 * icon or a short status text, chosen by IsMinsImge. A left press anywhere on the row calls the
 * supplied handler with the row as the sender. Texts are localized when the row is loaded.
 */
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    public class NewDataItemPanel : UserControl
    {
        private readonly RoutedEventHandler clickHandler;
        private readonly WeldalioIcon addimage;
        private readonly Label imgLab;
        private readonly string displayName;
        private readonly TextBlock nameTxt;
        private readonly TextBlock addTxt;

        private bool _isMinsImge;
        /// <summary>
        /// true shows the status text and hides the icon, and false does the reverse; it only
        /// changes visibility, so it can be set before the row is loaded.
        /// </summary>
        public bool IsMinsImge
        {
            get { return _isMinsImge; }
            set
            {
                addTxt.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                imgLab.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                _isMinsImge = value;
            }
        }

        public NewDataItemPanel(OverlapSecuritiy sec, RoutedEventHandler handler = null)
        {
            this.addimage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd")
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            this.imgLab = new Label()
            {
                Margin = new Thickness(0, 0, 15, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            displayName = string.Empty;
            this.nameTxt = new TextBlock();
            this.addTxt = new TextBlock() { Margin = new Thickness(0, 0, 15, 0) };
            // The name is copied once here, so later changes to sec.SecurityName do not reach the
            // displayed text.
            displayName = sec.SecurityName;
            VerticalAlignment = VerticalAlignment.Center;
            var dataitempanel = new DockPanel()
            {
                LastChildFill = false
            };
            this.clickHandler = handler;
            this.imgLab.Content = this.addimage;
            this.Tag = sec;
            dataitempanel.AddChild(this.nameTxt);
            // addTxt is docked right first, so imgLab sits to its left.
            dataitempanel.AddChild(this.addTxt, Dock.Right);
            dataitempanel.AddChild(this.imgLab, Dock.Right);

            // As a preview event it fires before any child handles the press; with no handler,
            // clicks do nothing.
            this.PreviewMouseLeftButtonDown += (sender, e) => { this.clickHandler?.Invoke(this, e); };
            // WPF can raise Loaded again whenever the row re-enters the visual tree, so the texts
            // are localized again each time.
            this.Loaded += (sender, e) =>
            {
                Width = 180;
                nameTxt.Text = displayName.GetCurrentLanguageText();
                addTxt.Text = "已添加".GetCurrentLanguageText();
            };
            this.SetBackgroundKey(BrushKeys.Transparent);
            Content = dataitempanel;
        }
    }
}
