/*
 * Builds the toolbar of a multi-stock page as a WPF user control. The toolbar holds a return
 * label, a title, a layout button that opens a grid selector popup, a period combo, a checkbox and
 * an indicator combo. Period choices reach listeners through MultiStockPeriodChanged, and grid
 * choices through layoutchanged. The bar itself only keeps the row and column counts and the
 * current selections. The period combo is rebuilt from the SDK period list when the bar becomes
 * visible or set_period runs, but only if the stored list no longer matches. The constructor
 * builds the period combo before the indicator combo because the indicator handler reads the
 * selected period.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Weldalio.NanoApps.LegacyPages
{
    public class MultiStockScreenPageBar : UserControl
    {

        /// <summary>
        /// Indicator combo, created by MakeCombox and kept collapsed until set_period receives a
        /// non-trend period.
        /// </summary>
        public ComboBox IndexSetCombox;
        ShowTipTextBlock label;
        /// <summary>
        /// Period list the combo was last built from; check_need_reset_combox compares it item by
        /// item with a fresh list to decide whether to rebuild.
        /// </summary>
        List<Period> All_perod_list;
        public CheckBox m_check_box;
        WeldalioIcon image_btn_tip;
        /// <summary>
        /// Grid size used to prime the layout selector each time the popup opens; it defaults to 2
        /// by 2 and the bar's own code never changes it.
        /// </summary>
        public int row_count;
        public int col_count;
        System.Windows.Controls.Primitives.Popup popup;
        public Weldalio.Common.layoutSelector layout;
        /// <summary>
        /// Prefix that set_name puts before the page name in the title label.
        /// </summary>
        readonly string head_name = "多股同列 | ";
        WeldalioIcon QuitImage;
        public Button layoutChanged;
        public Label RetrurnButton;
        public ComboBox candle_combo;
        public event WeldalioWindow.PageChangedEventHandler MultiStockPeriodChanged;
        public MultiStockScreenPageBar()
        {
            label = new ShowTipTextBlock() { Width = 140, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(6, 0, 6, 0) };
            m_check_box = new CheckBox()
            {
                Focusable = false,
                Padding = new Thickness(3, 0, 3, 0),
                Margin = new Thickness(12, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
            };
            image_btn_tip = new WeldalioIcon("DrawingGroup.MuiltiStock")
            {
                SizePattern = IconSizePattern.Mini,
            };
            row_count = 2;
            col_count = 2;
            // StaysOpen false lets a click outside close the popup without a selection being made.
            popup = new System.Windows.Controls.Primitives.Popup() { StaysOpen = false };
            layoutChanged = new Button()
            {
                Margin = new Thickness(10, 0, 10, 1),
            };
            QuitImage = new WeldalioIcon("DrawingGroup.Quit");
            RetrurnButton = new Label
            {
                Margin = new Thickness(6, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                BorderThickness = ThickNessHelper.zero,
                Padding = new Thickness(5, 0, 5, 0)
            };
            candle_combo = new ComboBox()
            {
                Focusable = false,
                VerticalAlignment = VerticalAlignment.Center
            };
            ControlExtension.SetFontSizeKey(this, FontKeys.Smaller);

            Border b = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 1)
            };
            BorderExtension.SetBorderBrushKey(b, BrushKeys.L2);

            DockPanel a = new DockPanel()
            {
                LastChildFill = false
            };
            b.Child = a;
            DockPanelExtension.SetBackgroundKey(a, BrushKeys.F3);
            RetrurnButton.Content = QuitImage;
            DockPanelExtension.AddChild(a, RetrurnButton, System.Windows.Controls.Dock.Left);
            TextBlockExtension.SetForegroundKey(label, BrushKeys.C1);
            DockPanelExtension.AddChild(a, label, System.Windows.Controls.Dock.Left);
            DockPanelExtension.AddChild(a, layoutChanged, System.Windows.Controls.Dock.Left);
            ControlExtension.SetFontSizeKey(layoutChanged, FontKeys.Smaller);


            // Checks the period list on each show, so periods added or removed while the bar was
            // hidden appear in the combo.
            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    check_need_reset_combox();
                }
            };

            layoutChanged.Click += (sender, e) =>
            {
                // The selector and popup are wired once, on the first click; later clicks reuse
                // them.
                if (layout == null)
                {
                    layout = new Weldalio.Common.layoutSelector(true, 4);
                    layout.layoutchanged += new EventHandler((object o, EventArgs e2) =>
                    {
                        // Forwards the picked grid as rows and columns, then closes the popup.
                        layoutchanged?.Invoke(sender, new MutiStockCountChangeArgs
                        {
                            col = layout.layout.col,
                            row = layout.layout.row
                        });

                        popup.IsOpen = false;

                    });
                    popup.Child = layout;
                    // Runs only during first set-up, so the offset stays 2 however often the
                    // button is clicked.
                    popup.VerticalOffset += 2;
                    popup.PlacementTarget = layoutChanged;
                    popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }

                // Resets the selector to the current counts before each opening, for example 2 and
                // 2 on a fresh bar.
                layout.layout = new Weldalio.Common.layoutInfo(row_count, col_count);
                popup.IsOpen = true;
            };

            // Must run before MakeCombox, because the indicator handler reads
            // candle_combo.SelectedItem and casts its Tag.
            init_Combox();
            candle_combo.Margin = new Thickness(2, 0, 2, 0);
            DockPanelExtension.AddChild(a, candle_combo, System.Windows.Controls.Dock.Left);
            RetrurnButton.MouseDown += PageTitleColor;

            DockPanel DP = new DockPanel();

            image_btn_tip.Margin = new Thickness(2, 0, 5, 0);

            DP.Children.Add(new Label() { Content = "图例", Padding = new Thickness(3, 0, 3, 0) });

            DP.Children.Add(image_btn_tip);

            layoutChanged.Content = DP;
            layoutChanged.BorderThickness = new Thickness(1);

            layoutChanged.Margin = new Thickness(6, 2, 6, 2);
            DockPanelExtension.AddChild(a, make_check_box("显示盘口"), System.Windows.Controls.Dock.Left);

            IndexSetCombox = MakeCombox();
            IndexSetCombox.Visibility = Visibility.Collapsed;
            DockPanelExtension.AddChild(a, IndexSetCombox, System.Windows.Controls.Dock.Left);

            Content = b;
        }
        public void set_name(string name)
        {
            label.Text = head_name + name;

        }
        void check_need_reset_combox()
        {
            // Fresh list to compare against; if the combo was never built, the snapshot is null
            // and nothing happens.
            List<Period> t = Weldalio.Sdk.Helpers.GetAllPeiods(true, true);
            if (All_perod_list != null)
            {
                // A differing count forces a rebuild; an equal count keeps the indexed comparison
                // below in range.
                if (t.Count != All_perod_list.Count)
                {
                    // Items are cleared here because init_Combox only appends; the rebuild also
                    // resets the selection to the first entry.
                    candle_combo.Items.Clear();
                    init_Combox();
                    return;
                }
                int f = 0;
                foreach (Period p in All_perod_list)
                {
                    if (p != t[f])
                    {
                        candle_combo.Items.Clear();
                        init_Combox();
                        return;
                    }
                    f++;
                }
            }

        }
        public void init_Combox()
        {
            candle_combo.SetFontSizeKey(FontKeys.Smaller);

            ComboBoxItem c;

            // Stored as the snapshot for check_need_reset_combox, while the items shown come from
            // the sorted list.
            All_perod_list = Weldalio.Sdk.Helpers.GetAllPeiods(true, false);
            List<Period> output_period = Weldalio.Sdk.Helpers.sort_list_period(All_perod_list);


            // The trend entry is put first when the SDK list lacks it, so the combo always offers
            // it.
            if (output_period.IndexOf(Periods.trend) < 0)
            {
                output_period.Insert(0, Periods.trend);
            }


            foreach (Period p in output_period)
            {
                // Trend and other periods get different mouse handlers; each item carries its
                // Period in Tag for set_period and change_period.
                if (p == Periods.trend)
                {
                    c = new ComboBoxItem() { Tag = p, Content = "分时", Focusable = false, IsTabStop = false };

                    // Handlers hang on PreviewMouseDown rather than on selection, so only a user
                    // click raises MultiStockPeriodChanged; set_period's programmatic selection
                    // stays silent.
                    c.PreviewMouseDown += change_to_trend;
                    candle_combo.Items.Add(c);
                    continue;
                }
                ComboBoxItem c1 = new ComboBoxItem
                {
                    Tag = p,
                    Content = p.ToString(),
                    Focusable = false,
                    IsTabStop = false
                };
                c = c1;
                c.PreviewMouseDown += change_period;
                candle_combo.Items.Add(c);
            }
            // Selects the first entry, which is the trend entry whenever it was inserted above.
            candle_combo.SelectedIndex = 0;
        }

        public void change_to_trend(object o, MouseButtonEventArgs e)
        {
            MultiStockPeriodChanged?.Invoke(this, new MutiStockPeriodChangeArgs
            {
                period = Periods.trend
            });
            // Sends a fixed action code together with the item text and the page label.
            WeldalioBratenor.Current.SendActionInPage(25081, BratenorInputDevice.Mouse, BratenorUserInput.Exit, BratenorBurying.ConventionalIntensive, "分时", "多股同列");
        }

        public void change_period(object o, MouseButtonEventArgs e)
        {

            // The sender is the clicked item, and its Tag holds the Period set in init_Combox.
            Period p = (Period)(o as ComboBoxItem).Tag;
            MultiStockPeriodChanged?.Invoke(this, new MutiStockPeriodChangeArgs
            {
                period = p
            });

            WeldalioBratenor.Current.SendActionInPage(25048, BratenorInputDevice.Mouse, BratenorUserInput.Exit, BratenorBurying.ConventionalIntensive, p.name, "多股同列");

        }

        /// <summary>
        /// Selects the matching item, then sets the indicator combo visibility: hidden for trend,
        /// shown otherwise.
        /// </summary>
        public void set_period(Period period)
        {
            // Rebuilds first so the lookup runs against the current period list; if no item
            // matches, the selection stays as it was.
            check_need_reset_combox();
            foreach (ComboBoxItem i in candle_combo.Items)
            {
                if ((Period)i.Tag == period)
                {
                    candle_combo.SelectedItem = i;
                    break;
                }
            }
            if (period == Periods.trend)
            {
                IndexSetCombox.Visibility = Visibility.Collapsed;
                return;
            }
            IndexSetCombox.Visibility = Visibility.Visible;
        }
        CheckBox make_check_box(string text)
        {
            // Reuses the single m_check_box field, so calling this again relabels the same
            // control.
            m_check_box.Content = text;
            return m_check_box;
        }

        public event EventHandler layoutchanged;

        void AddComboxItemTop(ComboBox IndexSetCombox, string str)
        {
            ComboBoxItem item = new ComboBoxItem()
            {
                Content = str,
                FontSize = Weldalio.UI.Theme.Fonts.Smaller,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            item.SetForegroundKey(BrushKeys.C2);

            IndexSetCombox.Items.Add(item);

            // An item with this text stays in the list but is hidden.
            if (str == "指标")
            {
                item.Visibility = Visibility.Collapsed;
            }
        }


        void HandleIndexSetComboxSelectionChanged(object sender, EventArgs e)
        {
            // Setting index 0 raises SelectionChanged again and re-enters this handler before this
            // call continues.
            if (this.IndexSetCombox.SelectedItem == null)
            {
                this.IndexSetCombox.SelectedIndex = 0;
            }
            // Needs a selected period item; the event carries that period together with the
            // indicator item's text.
            Period period = (Period)(candle_combo.SelectedItem as ComboBoxItem).Tag;
            MultiStockPeriodChanged?.Invoke(this, new MutiStockPeriodChangeArgs
            {
                period = period,
                cur_show_pack_name = (this.IndexSetCombox.SelectedItem as ComboBoxItem).Content.ToString()
            });
        }

        ComboBox MakeCombox()
        {
            // Assigns the field as well as the local, so the AddComboxItemTop calls below fill the
            // same combo.
            var box = IndexSetCombox = new ComboBox()
            {
                Margin = new Thickness(12, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            box.SetFontSizeKey(FontKeys.Smaller);
            box.SetForegroundKey(BrushKeys.SecurityName);
            // MA, as the first item, is the default picked when the combo shows or loses its
            // selection.
            AddComboxItemTop(IndexSetCombox, "MA");
            AddComboxItemTop(IndexSetCombox, "BOLL");
            AddComboxItemTop(IndexSetCombox, "牛熊线");
            AddComboxItemTop(IndexSetCombox, "神奇九转");
            AddComboxItemTop(IndexSetCombox, "多空线");
            AddComboxItemTop(IndexSetCombox, "EXPMA");
            AddComboxItemTop(IndexSetCombox, "ENE");
            IndexSetCombox.SelectionChanged += HandleIndexSetComboxSelectionChanged;

            // When the combo shows with nothing selected, picking index 0 raises SelectionChanged
            // and so a period event.
            IndexSetCombox.IsVisibleChanged += (sender, e) =>
            {
                if (IndexSetCombox.IsVisible && IndexSetCombox.SelectedItem == null)
                {
                    this.IndexSetCombox.SelectedIndex = 0;
                }
            };
            IndexSetCombox.Focusable = false;
            return IndexSetCombox;
        }

        void PageTitleColor(object sender, MouseButtonEventArgs e)
        {
            // Walks up to the nearest ProductWidget ancestor; with none found, the click does
            // nothing and nothing is reported.
            ProductWidget w = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<ProductWidget>(this);
            if (w != null)
            {
                w.CallReturnBack();
                WeldalioBratenor.Current.SendActionInPage(25052, BratenorInputDevice.Mouse, BratenorUserInput.Exit, BratenorBurying.ConventionalIntensive, new String[2] { "返回单列表", "多股同列" });
            }
        }


    }

}
