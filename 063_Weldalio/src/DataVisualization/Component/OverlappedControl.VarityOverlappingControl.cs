/*
 * A single row in a searchable code list: it shows a security's code, name and market label, plus
 * an add icon on the right that starts hidden. Clicking the row passes the row itself to the
 * parent VarityOverlappingControl through RaiseVarityOverlappingEvent. Setting code_item fills the
 * texts, then scans the ResultListBoxItem entries of the list box given at construction for one
 * with the same name and code. A match changes the market label to "已添加", and the icon then stays
 * hidden. Otherwise hovering over the row shows the icon. Without a list box there is no scan and
 * no hover handling.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.Api.Quotes;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.EventAggragetor;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Newtonsoft.Json;

namespace Weldalio.DataVisualization.Component
{
    internal class KeyboardElfItem:UserControl
    {
        internal static Brush market_brush = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255));  //右边字体改成这个蓝色
        private ListBox _listbox;
        TextBlock code_text,                                                                                    //代码
                    empty_text;
        ShowTipTextBlock name_text;//证券名称
        public ShowTipTextBlock market_text;//市场名称
        WeldalioIcon addimage ;
        public Label add_over_lap;

        DockPanel format_panel;

        CodeListItem _code_item;

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        internal KeyboardElfItem(ListBox listbox,
                                 VarityOverlappingControl parent_control)
        {
            code_text = new TextBlock()
            {
                Width = 55,
            };
            empty_text = new TextBlock();
            name_text = new ShowTipTextBlock()
            {
                Width = 61,
            };
            market_text = new ShowTipTextBlock()
            {
                Foreground = market_brush,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            addimage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");

            add_over_lap = new Label()
            {
                Width = 16,
                Height = 15,
                HorizontalAlignment = HorizontalAlignment.Right,

            };

            // Children docked right are placed from the edge inward, so add_over_lap sits
            // outermost and market_text sits to its left. With LastChildFill, the last child
            // added, empty_text, takes the space between the left columns and the right ones.
            format_panel = new DockPanel()
            {
                Width = 186,
                LastChildFill = true,
            };

            // The list box is kept only so the code_item setter can check it for entries that have
            // already been added.
            this._listbox = listbox;
            this.SetBackgroundKey(BrushKeys.Transparent);

            code_text.SetForegroundKey(BrushKeys.C2);
            format_panel.AddChild(code_text, Dock.Left);

            name_text.SetForegroundKey(BrushKeys.C2);
            format_panel.AddChild(name_text, Dock.Left);
            format_panel.AddChild(add_over_lap, Dock.Right);
            format_panel.AddChild(market_text, Dock.Right);
            format_panel.AddChild(empty_text, Dock.Right);
            this.Content = format_panel;

            // A click anywhere on the row raises the parent's event, not just a click on the add
            // icon.
            this.MouseLeftButtonDown += (sender, e) =>
            {
                parent_control.RaiseVarityOverlappingEvent(this);
            };

            add_over_lap.Content = addimage;
        }

        public CodeListItem code_item
        {
            get
            {
                return _code_item;
            }
            set
            {
                _code_item = value;
                code_text.Text = value.code_display;
                name_text.Text = value.name;
                name_text.ToolTip = value.name;

                // The market name is computed only when both market_str and code are non-empty. If
                // either is empty, market_text keeps whatever text it already had.
                if (value.market_str.Length > 0 && value.code.Length > 0)
                {
                    Security security = new Security(value.market_str, value.code);
                    market_text.Text = security.GetMarketName(value.market_display);
                }
                // When the list box is null, no scan is made and no hover handlers are attached,
                // so the add icon is never shown.
                if (_listbox != null)
                {

                    foreach (object result in _listbox.Items)
                    {
                        OverlappedControl.ResultListBoxItem item = result as OverlappedControl.ResultListBoxItem;
                        // A match needs both the displayed name and the security code, as a
                        // string, to be equal. A matching name with a different code does not
                        // count.
                        if (item != null && item._name == name_text.Text && item.security.Code.ToString().Equals(value.code))
                        {
                            is_find = true;
                            break;
                        }
                    }
                    // The icon is hidden in both branches. Only the MouseEnter handler below can
                    // make it visible.
                    if (is_find)
                    {
                        market_text.Text = "已添加";
                        add_over_lap.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        add_over_lap.Visibility = Visibility.Hidden;
                    }

                    this.MouseEnter += (sender, e) =>
                    {
                        // The added state is read back from the label text. Any other code that
                        // writes "已添加" into market_text also stops the icon from appearing.
                        if (market_text.Text != "已添加")
                        {
                            add_over_lap.Visibility = Visibility.Visible;

                        }

                    };
                    this.MouseLeave += (sender, e) =>
                    {
                        add_over_lap.Visibility = Visibility.Hidden;
                    };


                }
            }
        }
        /// <summary>
        /// Becomes true when the setter finds a matching entry in the list box, and it is tested
        /// right after the scan.
        /// </summary>
        public bool is_find = false;
    }

}
