/*
 * Builds the WPF block that shows one security's stock-warning messages: a shaded header holding
 * the security tag and, below it, a ListBox with one WarnMessageListItem per message. The second
 * constructor instead shows either the header alone or a single message. Both constructors store
 * the data before building the header, because MakeHeaderPanel reads the code and name from that
 * field rather than from its argument. The header tag is kept in a property so callers can reach
 * it after construction.
 */
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Sdk.StockWarn
{
    internal class StockWarnMessageSecurityListItem : ContentControl
    {
        internal ListBox itemsPanelListBox;
        internal StockWarnSecurityTag StockWarnMessageSecurityListItemHeaderLab { get; private set; }
        private readonly StockWarnMessageSecurityListData data;
        /// <summary>
        /// Shared by every instance. The tag shows name, code, latest price and rise percentage in
        /// that order, with left margins of 0, 12, 40 and 8 units.
        /// </summary>
        public static readonly List<StockWarnTagLabelConfig> StockWarnMessageSecurityListItemHeaderConfigs =
        new List<StockWarnTagLabelConfig>
                    {
                        new StockWarnTagLabelConfig(QuoteFields.security_name, FieldValueColor.Grey, FieldValueFormat.Default)
                        {
                            Margin=new Thickness(0,0,0,0)
                        },
                        new StockWarnTagLabelConfig(QuoteFields.full_code, FieldValueColor.Grey, FieldValueFormat.Default)
                        {
                             Margin=new Thickness(12,0,0,0)
                        },
                        new StockWarnTagLabelConfig(QuoteFields.latest, FieldValueColor.Default, FieldValueFormat.Standard)
                        {
                             Margin = new Thickness(40,0,0,0)
                        },
                        new StockWarnTagLabelConfig(QuoteFields.rise_percentage, FieldValueColor.Percentage, FieldValueFormat.Percentage)
                        {
                             Margin=new Thickness(8,0,0,0)
                        }
                    };


        /// <summary> 股票预警消息列表项 </summary>
        internal StockWarnMessageSecurityListItem(StockWarnMessageSecurityListData data)
        {
            this.data = data;
            DockPanel container = new DockPanel();
            DockPanel headerPanel = MakeHeaderPanel(data.Security);
            this.itemsPanelListBox = MakeItemsPanel(data);
            container.AddChild(headerPanel, Dock.Top);
            container.AddChild(this.itemsPanelListBox, Dock.Top);
            // Draws a one-unit L2 line along the top edge only, and insets the whole block by 10
            // units at each side.
            this.BorderThickness = new Thickness(0, 1, 0, 0);
            this.SetBorderBrushKey(BrushKeys.L2);
            this.Margin = new Thickness(10, 0, 10, 0);
            this.Padding = new Thickness(0, 4, 0, 0);
            this.Content = container;
        }

        /// <summary> 股票预警消息列表项</summary>
        internal StockWarnMessageSecurityListItem(StockWarnMessageSecurityListData data, int index)
        {
            this.data = data;
            // An index of -1 builds only the header. Any other index picks one message from
            // StockWarnMessageDataList, so it must lie within that list. This form sets only the
            // border brush, leaving border thickness, margin and padding as they are.
            if (index == -1)
            {
                DockPanel headerPanel = MakeHeaderPanel(data.Security);
                this.Content = headerPanel;
            }
            else
            {
                WarnMessageListItem item = new WarnMessageListItem(data.StockWarnMessageDataList[index]);
                this.Content = item;
            }
            this.SetBorderBrushKey(BrushKeys.L2);
        }

        private ListBox MakeItemsPanel(StockWarnMessageSecurityListData data)
        {
            ListBox warnResultItemPanelListBox = new ListBox
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(-2, 0, 0, 0)
            };

            // Messages are added in list order, one row each. An empty list gives a header above
            // an empty ListBox.
            foreach (var stockWarnMessageData in data.StockWarnMessageDataList)
            {
                WarnMessageListItem item = new WarnMessageListItem(stockWarnMessageData);
                warnResultItemPanelListBox.Items.Add(item);
            }

            // Raises a fresh MouseWheel event on the ListBox itself, with the same device,
            // timestamp and delta, so it bubbles from the ListBox to its ancestors during the
            // preview phase. The original event is not marked handled and continues on its way.
            warnResultItemPanelListBox.PreviewMouseWheel += (sender, e) =>
            {
                var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };

                warnResultItemPanelListBox.RaiseEvent(e2);
            };

            return warnResultItemPanelListBox;
        }

        private DockPanel MakeHeaderPanel(Weldalio.Core.Security sec)
        {
            DockPanel headerPanel = new DockPanel() { LastChildFill = false };
            // Negative margins let the F2-shaded header extend 4 units past each side, 1 above and
            // 2 below its slot. LastChildFill is off, so the tag keeps its own width at the left.
            headerPanel.Margin = new Thickness(-4, -1, -4, -2);
            headerPanel.SetBackgroundKey(BrushKeys.F2);

            // Each call replaces the header property. The code comes from the string form of
            // data.Security.Code and the name from data.Name, both read from the stored field.
            StockWarnMessageSecurityListItemHeaderLab = new StockWarnSecurityTag(sec,
                StockWarnMessageSecurityListItemHeaderConfigs, false, true, false)
            {
                SecurityCode = data.Security.Code.ToString(),
                SecurityName = data.Name,
                Margin = new Thickness(0, 4, 0, 0)
            };
            headerPanel.AddChild(StockWarnMessageSecurityListItemHeaderLab, Dock.Left);
            return headerPanel;
        }
    }
}
