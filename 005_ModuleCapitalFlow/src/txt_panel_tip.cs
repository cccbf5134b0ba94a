/*
 * Builds a one-line tip strip with a title, a value and a unit laid left to right on a white
 * background, where callers fill in the three public text blocks.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Module.CapitalFlow
{
    public class txt_panel_tip : UserControl
    {
        DockPanel txt_panel = new DockPanel();
        public TextBlock m_title = new TextBlock();
        public TextBlock m_text = new TextBlock();
        public TextBlock m_unit = new TextBlock();
        /// <summary>
        /// Static, so every instance shares this one white brush.
        /// </summary>
        static SolidColorBrush tip_brush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        public txt_panel_tip()
        {
            m_title.Text = "";
            m_title.SetForegroundKey("Title_Tip_Brush");
            m_title.TextAlignment = TextAlignment.Justify;
            m_text.TextAlignment = TextAlignment.Center;
            Background = tip_brush;
            // The last child, m_unit, takes the width left over after the title and value.
            txt_panel.LastChildFill = true;
            txt_panel.Children.Add(m_title);
            DockPanel.SetDock(m_title, Dock.Left);
            txt_panel.Children.Add(m_text);
            DockPanel.SetDock(m_text, Dock.Left);
            txt_panel.Children.Add(m_unit);
            DockPanel.SetDock(m_unit, Dock.Left);
            m_title.Margin = new Thickness(0, 2, 0, 0);
            BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            Content = txt_panel;
        }
    }
}
