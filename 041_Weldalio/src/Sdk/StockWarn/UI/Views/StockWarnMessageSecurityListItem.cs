/*
 * Shows the warning messages of one security as a header and message rows. The header carries
 * name, code, latest price and rise percentage, and each message is a WarnMessageListItem. The
 * one-argument constructor builds both into a single bordered panel, with the messages in an inner
 * list box. The two-argument constructor builds only the header or only one message row, chosen by
 * index. Building the header reads _group, so each constructor assigns it first.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.UI.Views;
using Weldalio.UI.Controls;
using Weldalio.UGC.Service;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.StockWarn.UI.Views;

/// <summary>
/// 预警消息单标的列表项：标题 + 消息明细列表
/// </summary>
public class StockWarnMessageSecurityListItem : ContentControl
{
    /// <summary>
    /// 单标的预警列表标题字段信息
    /// </summary>
    public static readonly List<StockWarnTagLabelConfig> HeaderConfigs = new()
                                                                         {
                                                                             new StockWarnTagLabelConfig(QuoteFields.security_name, color: FieldValueColor.None, format: FieldValueFormat.None)
                                                                             {
                                                                                 // HeaderConfigs is one static list shared by every
                                                                                 // header. It holds name, full code, latest price
                                                                                 // (two decimals, quote coloring) and rise percentage
                                                                                 // (rise coloring), spaced by left margins of 0, 12,
                                                                                 // 40 and 8.
                                                                                 Margin = new Thickness(0, 0, 0, 0)
                                                                             },
                                                                             new StockWarnTagLabelConfig(QuoteFields.full_code, color: FieldValueColor.None, format: FieldValueFormat.None)
                                                                             {
                                                                                 Margin = new Thickness(12, 0, 0, 0)
                                                                             },
                                                                             new StockWarnTagLabelConfig(QuoteFields.latest, color: FieldValueColor.Quote, format: FieldValueFormat.Decimal2)
                                                                             {
                                                                                 Margin = new Thickness(40, 0, 0, 0),
                                                                             },
                                                                             new StockWarnTagLabelConfig(QuoteFields.rise_percentage, color: FieldValueColor.Rise, format: FieldValueFormat.Percentage)
                                                                             {
                                                                                 Margin = new Thickness(8, 0, 0, 0)
                                                                             }
                                                                         };

    /// <summary>
    /// Set by MakeHeaderPanel; it stays null for an item built as a single message row.
    /// </summary>
    public StockWarnSecurityTag HeaderTag { get; private set; }

    /// <summary>
    /// Only the one-argument constructor sets this list box; it is null for items built by index.
    /// </summary>
    internal ListBox ItemsPanelListBox;

    private readonly WarnMessageGroup _group;

    public StockWarnMessageSecurityListItem(WarnMessageGroup group)
    {
        _group = group;

        DockPanel mainPanel = new DockPanel();
        DockPanel headerPanel = MakeHeaderPanel(group.Security);
        ItemsPanelListBox = MakeItemsPanel(group);

        // The header is docked top before the list, so it sits above the messages.
        mainPanel.AddChild(headerPanel, dock: Dock.Top);
        mainPanel.AddChild(ItemsPanelListBox, dock: Dock.Top);

        // A 1-pixel top border in the L2 brush separates this group from the one above.
        BorderThickness = new Thickness(0, 1, 0, 0);
        this.SetBorderBrushKey("Brush.L2");
        Margin = new Thickness(10, 0, 10, 0);
        Padding = new Thickness(0, 4, 0, 0);
        Content = mainPanel;
    }

    public StockWarnMessageSecurityListItem(WarnMessageGroup group, int index)
    {
        _group = group;

        // An index of -1 selects the header. Any other value indexes group.Messages directly and
        // must be a valid position in it.
        if (index == -1)
        {
            // 标题
            Content = MakeHeaderPanel(group.Security);
        }
        else
        {
            // 消息明细
            Content = new WarnMessageListItem(group.Messages[index]);
        }
        this.SetBorderBrushKey("Brush.L2");
    }

    #region 私有方法

    /// <summary>
    /// 创建消息明细列表
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    private ListBox MakeItemsPanel(WarnMessageGroup group)
    {
        ListBox itemsPanel = new ListBox
                             {
                                 HorizontalContentAlignment = HorizontalAlignment.Stretch,
                                 Margin = new Thickness(-2, 0, 0, 0)
                             };

        // 添加每一条消息记录
        foreach (var message in group.Messages)
        {
            // Each message gets its own row control, in the order of group.Messages.
            itemsPanel.Items.Add(new WarnMessageListItem(message));
        }

        // 鼠标滚轮冒泡
        itemsPanel.PreviewMouseWheel += (sender, e) =>
                                        {
                                            // The wheel delta is re-raised as a bubbling
                                            // MouseWheel event starting at the list box, so its
                                            // ancestors also receive it. Only the bubbling event
                                            // is raised, so this preview handler is not entered
                                            // again.
                                            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                                                           {
                                                               RoutedEvent = UIElement.MouseWheelEvent,
                                                               Source = sender
                                                           };
                                            itemsPanel.RaiseEvent(eventArg);
                                        };

        return itemsPanel;
    }

    /// <summary>
    /// 创建标题行
    /// </summary>
    /// <param name="sec"></param>
    /// <returns></returns>
    private DockPanel MakeHeaderPanel(Security sec)
    {
        // The negative margins pull the header's F2 background slightly past the item's border and
        // padding.
        DockPanel headerPanel = new DockPanel
                                {
                                    LastChildFill = false,
                                    Margin = new Thickness(-4, -1, -4, -2)
                                };
        headerPanel.SetBackgroundKey("Brush.F2");

        // 证券标签
        HeaderTag = new StockWarnSecurityTag(security: sec, stockWarnTagLabelConfigs: HeaderConfigs)
                    {
                        Margin = new Thickness(0, 4, 0, 0),
                        SecurityCode = sec.Code.ToString(),
                        SecurityName = _group?.Name ?? string.Empty
                    };
        // SecurityName comes from the group's Name rather than from the security, and it is empty
        // when there is no group.
        headerPanel.AddChild(HeaderTag);
        return headerPanel;
    }

    #endregion
}
