/*
 * Shows a collapsible group of indicator check boxes under a clickable caption, with an arrow icon
 * that points right when collapsed and down when open. Checking a box calls sel and unchecking
 * calls unsel, each with the box's displayed text. The owner therefore hears about every change,
 * including changes made by unsel_indicator and unsellall. Box text is the current-language text
 * for the given key, and lookups by name compare against that displayed text.
 * NetworkSettingTipConfig is a small settings object that shows only the OK button by default.
 */
using Module.TorteLio;
using Weldalio.Sdk;
using Weldalio.Sdk.Abstractions;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using static Weldalio.UI.Theme;
using System.Windows;

using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class indictor_select_module : UserControl
    {
        public remove_indicator_handler unsel;
        public add_indicator_handler sel;

  


        /// <summary>
        /// Exactly one of right and bottom is visible at a time. right starts collapsed because the
        /// content starts visible.
        /// </summary>
        WeldalioIcon right = new WeldalioIcon("image.expand.right") { SizePattern = IconSizePattern.Middle };
        WeldalioIcon bottom = new WeldalioIcon("image.expand.bottom") {  SizePattern=IconSizePattern.Middle };

        DockPanel indictor_content = new DockPanel();

        public indictor_select_module(String captionKey)
        {

            DockPanel mainpanel = new DockPanel();
            DockPanel button_panel = new DockPanel();

            button_panel.Children.Add(right);

            button_panel.Children.Add(bottom);

            var caption_label = new TextBlock()
            {
                Padding=new Thickness(3,0,3,0),
            };
            caption_label.set_ui_text(captionKey);
            button_panel.Children.Add(caption_label);

            right.Visibility = Visibility.Collapsed;

            Label caption_button = new Label()
            {
                Padding=new Thickness(8,3,6,3),              
                Content=button_panel,
                BorderThickness=new Thickness(0,1,0,0),
                VerticalContentAlignment=VerticalAlignment.Center,

            };
            caption_button.SetBackgroundKey(BrushKeys.F3);
            caption_button.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(caption_button,Dock.Top);

            // Any mouse button on the caption toggles the content between Visible and Collapsed.
            caption_button.PreviewMouseDown += (sender, e) =>
            {
                if (indictor_content.Visibility == Visibility.Visible)
                {
                    indictor_content.Visibility = Visibility.Collapsed;
                }
                else
                {
                    indictor_content.Visibility = Visibility.Visible;
            
                }
            };
            // The arrows follow IsVisibleChanged, so they also track visibility changes that come
            // from ancestors, not only those from the caption click.
            indictor_content.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    right.Visibility = Visibility.Collapsed;
                    bottom.Visibility = Visibility.Visible;
                }
                else
                {
                    bottom.Visibility = Visibility.Collapsed;
                    right.Visibility = Visibility.Visible;
                }
                
            };
            DockPanel.SetDock(indictor_content, Dock.Top);

            mainpanel.Children.Add(caption_button);            
            mainpanel.Children.Add(indictor_content);
           
            Content = mainpanel;

        }

        public void add_indicator(String indicator)
        {
            var check_box = make_check_box(indicator);
            indictor_content.Children.Add(check_box);
            DockPanel.SetDock(check_box, Dock.Top);
        }

        public void unsel_indicator(String indictor)
        {
            // The foreach casts every child to CheckBox, and only check boxes are added to this
            // panel. Unchecking a checked match raises Unchecked, which reports it through unsel.
            foreach (CheckBox c in indictor_content.Children)
            {
                if (c.Content.ToString() == indictor)
                {
                    c.IsChecked = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Each box that was checked raises Unchecked, so unsel is called once per previously
        /// checked indicator.
        /// </summary>
        public void unsellall()
        {
            foreach (var child in indictor_content.Children)
            {
                (child as CheckBox).IsChecked = false;
            }
        }

        /// <summary>
        /// Sets the icons directly as well, because IsVisibleChanged fires only if the content was
        /// actually visible before.
        /// </summary>
        public void hide_indicator()
        {
            indictor_content.Visibility = Visibility.Collapsed;
            bottom.Visibility = Visibility.Collapsed;
            right.Visibility = Visibility.Visible;
        }


        CheckBox make_check_box(String text)
        {
            // Content is the localized text, and both handlers report that text rather than the
            // original key. Boxes start unchecked, so sel fires only once a box is checked.
            CheckBox m_check_box = new CheckBox()
            {
                Focusable=false,
                Padding=new Thickness(3,0,3,0),
                Margin=new Thickness(6,0,0,0),                
                Content = Languages.GetCurrentLanguageText(text,true),
                MinHeight=20

            };
            m_check_box.Checked += (o, e) =>
            {
                // sel is called without a null check, so it must be assigned before any box can be
                // checked.
                sel(m_check_box.Content.ToString());                
            };
            m_check_box.Unchecked += (o, e) =>
            {
                unsel(m_check_box.Content.ToString());

            };
            return m_check_box;
        }
    }

    public class NetworkSettingTipConfig : ITipConfigurarable
    {
        /// <summary>
        /// Defaults show the OK button and hide the cancel button.
        /// </summary>
        public bool ShowCancel { get; set; } = false;
        public bool ShowOk { get; set; } = true;
    }
}
