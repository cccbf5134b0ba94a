/*
 * A price text with an arrow icon docked at its right, both coloured through resource keys.
 * SetIcon rebinds the icon only when a key changes, and Clear resets the glyph and empties the
 * text.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
namespace Weldalio.Widgets
{
    public class PriceMask : UserControl
    {
        string _imageMask;
        string _fillKey;

        public TextBlock _priceLabel = new TextBlock() { Width = 50, TextAlignment = TextAlignment.Center };
        WeldalioIcon _priceIcon = new WeldalioIcon() { VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 0, 0), Width = 8, Height = 12, IconStretch = Stretch.Uniform };

        public PriceMask()
        {
            DockPanel Root = new DockPanel();
            // The icon is added first, so it takes the far right and the label sits to its left.
            Root.AddChild(_priceIcon, Dock.Right);
            Root.AddChild(_priceLabel, Dock.Right);
            base.Content = Root;
        }

        public void SetIcon(string iamgeMask, string fillColor)
        {
            // Cached keys skip rebinding when the same key arrives again; both start null, so the
            // first call always binds.
            if (_imageMask != iamgeMask)
            {
                _priceIcon.SetResourceReference(WeldalioIcon.IconGeometryProperty, iamgeMask);
                _imageMask = iamgeMask;
            }
            if (_fillKey != fillColor)
            {
                _priceIcon.SetResourceReference(WeldalioIcon.IconFillProperty, fillColor);
                // The hover fill uses the same key, so hovering does not change the icon's colour.
                _priceIcon.SetResourceReference(WeldalioIcon.IconHoverFillProperty, fillColor);
                _fillKey = fillColor;
            }
        }

        public void SetText(string text, string foregound)
        {
            _priceLabel.Text = text;
            _priceLabel.SetForegroundKey(foregound);
        }

        public void Clear()
        {
            // Clear updates the cached key, so a later SetIcon with this same key is skipped; the
            // fill key and the text colour are kept.
            _imageMask = "DrawingGroup.TradeDetail.Unchanged";
            _priceIcon.SetResourceReference(WeldalioIcon.IconGeometryProperty, _imageMask);           
            _priceLabel.Text = "";
        }
   }
}
