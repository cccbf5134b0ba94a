/*
 * Builds a 26-pixel bottom strip with a settings icon on the left and a horizontal row of three
 * quote panels, each pairing a name label with a security brief widget. Only one panel is visible
 * at a time. A DispatcherTimer rotates the panels every five seconds and replays a one-second
 * opacity fade on the row. The timer starts once the first panel has loaded while visible, and it
 * stops or restarts as the strip's own visibility changes. Clicking the icon opens a context menu
 * whose submenu stores and reflects a "window_set" value through MiniAppManager.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Weldalio.Sdk
{
    class BottomPanel : DockPanel
    {
        Label settingLab;
        ContextMenu CMenu;
        MenuItem window_menu, FeedBackMenu;
        MenuItem window_only_menu;
        MenuItem window_always_menu;
        StackPanel sp;
        /// <summary>
        /// The three panels share one slot in sp, and the tick handler shows only one of them at a
        /// time.
        /// </summary>
        DockPanel dp0, dp1, dp2;
        DispatcherTimer _timer;
        Storyboard storyboard1;
        DoubleAnimation KeyFarmes1;
        /// <summary>
        /// Tick counter whose value modulo 3 picks the visible panel.
        /// </summary>
        int _timer_index;

        public BottomPanel()
        {
            settingLab = new Label { Height = 15, Margin = new Thickness(4, 0, 4, 0) };
            sp = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            dp0 = new DockPanel { VerticalAlignment = VerticalAlignment.Center };
            dp1 = new DockPanel { VerticalAlignment = VerticalAlignment.Center };
            dp2 = new DockPanel { VerticalAlignment = VerticalAlignment.Center };
            _timer = new DispatcherTimer();
            // TimeSpan(days, hours, minutes, seconds), so each tick comes five seconds after the
            // last.
            _timer.Interval = new TimeSpan(0, 0, 0, 5);
            _timer.Tick += _timer_elapsed;
            storyboard1 = new Storyboard();
            // Fades opacity from 0 to 1; its duration and target are set only in IsdpLoadedEvent.
            KeyFarmes1 = new DoubleAnimation { From = 0, To = 1 };

            Height = 26;
            Widget brief = make_brief(new Security("USHI", new Code("1A0001")));
            Widget brief1 = make_brief(new Security("USZI", new Code("399001")));
            Widget brief2 = make_brief(new Security("USZI", new Code("399006")));
            Widget brief3 = make_brief(new Security("USHI", new Code("1A0001")));
            make_name_label("上证指数", new Thickness(15, 0, 0, 0));
            settingLab.Content = new WeldalioIcon("DrawingGroup.DiyWin");
            Children.Add(settingLab);
            Children.Add(sp);
            dp0.Children.Add(make_name_label("上证指数", new Thickness(30, 0, 0, 0)));
            dp0.Children.Add(brief);
            dp1.Children.Add(make_name_label("深证指数", new Thickness(30, 0, 0, 0)));
            dp1.Children.Add(brief1);
            dp2.Children.Add(make_name_label("创业指数", new Thickness(30, 0, 0, 0)));
            dp2.Children.Add(brief2);
            sp.Children.Add(dp0);
            sp.Children.Add(dp1);
            sp.Children.Add(dp2);

            // Runs after settingLab is created because it hooks settingLab.MouseDown.
            init_content_menu();

            brief.SetBackgroundKey(BrushKeys.F3);
            brief1.SetBackgroundKey(BrushKeys.F3);
            brief2.SetBackgroundKey(BrushKeys.F3);
            brief3.SetBackgroundKey(BrushKeys.F3);
            this.SetBackgroundKey(BrushKeys.F3);
            // The start state is dp0 shown, matching _timer_index 0, so the first tick moves to
            // dp1.
            dp0.Visibility = Visibility.Visible;
            dp1.Visibility = Visibility.Collapsed;
            dp2.Visibility = Visibility.Collapsed;

            dp0.Loaded += IsdpLoadedEvent;
            // Hiding the strip stops the rotation; showing it restarts the timer only once dp0 has
            // loaded, so no tick runs before the panels are in the visual tree.
            IsVisibleChanged += (semder, e) =>
            {
                if (!(bool)e.NewValue)
                {
                    _timer.Stop(); return;
                }
                if ((bool)e.NewValue && dp0.IsLoaded)
                {
                    _timer.Start();
                }
            };
        }

        /// <summary>
        /// Returns without starting the timer if dp0 is loaded while hidden; the visibility handler
        /// then starts it later.
        /// </summary>
        private void IsdpLoadedEvent(object sender, RoutedEventArgs e)
        {
            if (!dp0.IsVisible)
            {
                return;
            }
            KeyFarmes1.Duration = new Duration(TimeSpan.FromSeconds(1));
            storyboard1.Children.Add(KeyFarmes1);
            Storyboard.SetTarget(KeyFarmes1, sp);
            // Animates the Opacity of sp, so the whole row fades in, not just the newly shown
            // panel.
            Storyboard.SetTargetProperty(KeyFarmes1, new PropertyPath(OpacityProperty));
            _timer.Start();
        }
        /// <summary>
        /// Worked example: index 1 shows dp1, 2 shows dp2, 3 shows dp0, 4 shows dp1 again, giving a
        /// three-step cycle that starts after dp0.
        /// </summary>
        private void _timer_elapsed(object sender, EventArgs e)
        {
            _timer_index++;
            if (_timer_index % 3 == 1)
            {
                dp0.Visibility = Visibility.Collapsed;
                dp1.Visibility = Visibility.Visible;
                dp2.Visibility = Visibility.Collapsed;
            }
            else if (_timer_index % 3 == 2)
            {
                dp0.Visibility = Visibility.Collapsed;
                dp1.Visibility = Visibility.Collapsed;
                dp2.Visibility = Visibility.Visible;
            }

            else if (_timer_index % 3 == 0)
            {
                dp0.Visibility = Visibility.Visible;
                dp1.Visibility = Visibility.Collapsed;
                dp2.Visibility = Visibility.Collapsed;
            }
            // Begins the storyboard as controllable on sp, which replays the 0-to-1 fade after
            // each switch.
            storyboard1.Begin(sp, true);
        }

        void init_content_menu()
        {
            CMenu = new ContextMenu();
            window_menu = new MenuItem { Header = "窗口显示" };
            FeedBackMenu = new MenuItem { Header = "意见反馈" };
            CMenu.Items.Add(window_menu);
            // The feedback entry is added only when this config flag is on, and the flag is read
            // as on when no value is set.
            if (Helpers.GetSpecialConfig(Functions.Enable_MiniApp_Feed_Back, true))
            {
                CMenu.Items.Add(FeedBackMenu);
            }
            // The Tag values 0 and 1 are what window_menu_clicked compares, as strings, to choose
            // the stored setting.
            window_only_menu = new MenuItem { Header = "仅在主窗口显示时,进行联动", Tag = 0 };
            window_always_menu = new MenuItem { Header = "总是和主窗进行联动", Tag = 1 };

            window_menu.Items.Add(window_only_menu);
            window_menu.Items.Add(window_always_menu);
            settingLab.MouseDown += SettinglabClick;
            // Only this item's visibility is watched; both items sit in the same submenu, so they
            // appear together.
            window_only_menu.IsVisibleChanged += WindowMenuVisibleChanged;
            window_only_menu.Click += window_menu_clicked;
            window_always_menu.Click += window_menu_clicked;
            FeedBackMenu.Click += (sender, e) =>
            {
                Helpers.ShowFeedbackWindow();
            };
        }
        /// <summary>
        /// Tag "1" stores "always" and Tag "0" stores "only" under the same "window_set" key, so
        /// the two items overwrite each other. Any other tag writes nothing.
        /// </summary>
        private void window_menu_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem mu = sender as MenuItem;
            if (mu.Tag.ToString() == "1")
            {
                MiniAppManager.instance.write_key_value("window_set", "always");
            }
            else if (mu.Tag.ToString() == "0")
            {
                MiniAppManager.instance.write_key_value("window_set", "only");
            }
        }
        /// <summary>
        /// Runs each time the submenu appears, so the check marks follow the stored value even if
        /// it changed elsewhere.
        /// </summary>
        void WindowMenuVisibleChanged(object o, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                return;
            }
            // Clears both items first, so that at most one is checked afterwards.
            foreach (MenuItem item in window_menu.Items)
            {
                item.IsChecked = false;
            }
            string se = MiniAppManager.instance.get_key_value("window_set");
            // A stored value other than "only" or "always" leaves both items unchecked.
            if (se.Equals("only")) window_only_menu.IsChecked = true;
            else if (se.Equals("always")) window_always_menu.IsChecked = true;

        }
        /// <summary>
        /// Handles any mouse button and opens the menu directly below the icon.
        /// </summary>
        void SettinglabClick(object o, MouseButtonEventArgs e)
        {
            CMenu.Placement = PlacementMode.Bottom;
            CMenu.PlacementTarget = settingLab;
            CMenu.IsOpen = true;
        }
        /// <summary>
        /// Creates a SecurityBrief widget set up as one row of three columns that shows the latest
        /// price and the rise percentage for the given security.
        /// </summary>
        private Widget make_brief(Security security)
        {
            var brief = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            brief.Name = security.ToString();
            SecurityFieldAndLayouts label_field_and_layouts = new SecurityFieldAndLayouts
            {
                Fields = new List<Field> { QuoteFields.latest, QuoteFields.rise_percentage }
            };
            // Three columns are declared but only two label configs follow; each config pairs by
            // position with an entry in Fields.
            label_field_and_layouts.LabelLayout.column_count = 3;
            label_field_and_layouts.LabelLayout.row_count = 1;
            label_field_and_layouts.LabelLayout.label_configs = new List<LabelConfig>()
            {
                new LabelConfig(66,false ,FieldValueColor.None, FieldValueFormat.Float1,FieldValueColor.QuoteDynamic,false){TextAlignment=TextAlignment.Right},
                new LabelConfig(62,false ,FieldValueColor.None, FieldValueFormat.Float_Percent,FieldValueColor.QuoteDynamic,false){TextAlignment=TextAlignment.Right}
            };
            (brief as IFieldLayoutsSettable).fields_and_layouts = label_field_and_layouts;

            (brief as ISecuritySettable).Security = security;
            brief.VerticalAlignment = VerticalAlignment.Center;
            brief.Padding = ThickNessHelper.zero;
            return brief;
        }
        /// <summary>
        /// Uses the display text as both Content and Name, with no padding, the security-name
        /// foreground and the strip's background key.
        /// </summary>
        Label make_name_label(string content, Thickness th)
        {
            Label ld = new Label { Content = content, Name = content, Padding = ThickNessHelper.zero, Margin = th };
            ld.SetForegroundKey(BrushKeys.SecurityName);
            ld.SetBackgroundKey(BrushKeys.F3);
            ld.VerticalAlignment = VerticalAlignment.Center;
            ld.VerticalContentAlignment = VerticalAlignment.Center;
            return ld;
        }
    }
}
