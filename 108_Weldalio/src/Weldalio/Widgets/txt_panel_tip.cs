/*
 * A small caption of title, value and unit text inside a thin rounded border, layered over a
 * blurred backdrop drawn from the given ArcChart. Both sit in one grid cell, with the blur added
 * first so it renders beneath the border. The backdrop is resized to follow the text panel
 * whenever its size changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Brushes = System.Windows.Media.Brushes;

namespace Weldalio.Widgets
{
    public class txt_panel_tip : UserControl
    {
        readonly ArcChart _container;
        public DockPanel txt_panel = new DockPanel();
        public TextBlock m_title = new TextBlock();
        public TextBlock m_text = new TextBlock();
        public TextBlock m_unit = new TextBlock();

        private Border border =
            new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(3)
            };

        public txt_panel_tip(ArcChart container)
        {
            // A null chart throws immediately, with no parameter name in the exception.
            _container = container ?? throw new ArgumentNullException();

            var layout_grid = new Grid();

            m_title.Text = "";
            m_title.SetFontSizeKey(FontKeys.Normal);
            m_title.Margin = new Thickness(4, 2, 0, 2);
            m_title.SetForegroundKey(BrushKeys.C1);
            m_title.TextAlignment = TextAlignment.Center;
            m_text.SetFontSizeKey(FontKeys.Normal);
            m_text.TextAlignment = TextAlignment.Center;
            m_text.Margin = new Thickness(0, 2, 4, 2);

            // All three blocks dock left, and because LastChildFill is set, m_unit takes any width
            // left over.
            txt_panel.LastChildFill = true;
            txt_panel.Children.Add(m_title);
            DockPanel.SetDock(m_title, Dock.Left);

            txt_panel.Children.Add(m_text);
            DockPanel.SetDock(m_text, Dock.Left);

            txt_panel.Children.Add(m_unit);
            DockPanel.SetDock(m_unit, Dock.Left);

            border.Child = txt_panel;
            layout_grid.Children.Add(MakeBlurry(_container));
            layout_grid.Children.Add(border);

            Content = layout_grid;
        }

        BlurryUserControl MakeBlurry(ArcChart _container)
        {
            var Blurry = new BlurryUserControl();

            Blurry.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(0);
            Blurry.Magnification = 0.25;
            Blurry.BlurRadius = 5;

            // Tracks the panel's size rather than the border's, so the backdrop leaves out the
            // 1-pixel border thickness.
            txt_panel.SizeChanged += (sender, e) =>
            {
                Blurry.Width = e.NewSize.Width;
                Blurry.Height = e.NewSize.Height;
            };
            Blurry.Margin = new Thickness(0);
            Blurry.BlurContainer = _container;

            return Blurry;
        }
    }
}
