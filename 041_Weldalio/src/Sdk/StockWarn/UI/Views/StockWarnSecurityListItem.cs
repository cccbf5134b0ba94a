/*
 * Builds one bordered block for a WarnRuleGroup: a header row with the security's name, its full
 * code and a delete icon, above a ListBox with one StockWarnListItem per rule. The delete icon
 * removes the group's rules one by one through StockWarnModule.Warn.RemoveRuleAsync. The ListBox
 * passes mouse-wheel input to its ancestors by raising a new MouseWheel event. HeaderTag and
 * ItemsPanelListBox are exposed so the owning list can hook selection and refresh the header after
 * it builds the block.
 */
using Weldalio.UGC.Service;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn.App;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.StockWarn.UI.Views {

    /// <summary>
    /// 代表用于新版预警UI中的单个项目，由表头和内容面板两部分组成。
    /// 表头用于显示预警股票的基本信息，如股票代码、股票名称等；而量化股票池的ListBox用于显示具体的预警条件。
    /// </summary>
    public class StockWarnSecurityListItem : System.Windows.Controls.Border {

        /// <summary>
        /// Static and shared by every block: the name field with no margin, then the full code
        /// offset 12 units to its right; changing this list changes all headers built afterwards.
        /// </summary>
        public static readonly List<StockWarnTagLabelConfig> HeaderConfigs = new List<StockWarnTagLabelConfig>() {
            new StockWarnTagLabelConfig(QuoteFields.security_name, FieldValueColor.Black, FieldValueFormat.StringContext)
            {
                Margin = new Thickness (0, 0, 0, 0)
            },
            new StockWarnTagLabelConfig(QuoteFields.full_code, FieldValueColor.Black, FieldValueFormat.StringContext)
            {
                Margin = new Thickness (12, 0, 0, 0)
            },
        };

        private readonly WarnRuleGroup _data;

        /// <summary>
        /// 预警股票池的ListBox
        /// </summary>
        internal ListBox ItemsPanelListBox { get; private set; }

        /// <summary>
        /// 表头
        /// </summary>
        public StockWarnSecurityTag HeaderTag { get; private set; }


        /// <summary>
        /// _data must be set before MakeHeaderPanel runs, because that method reads _data.Security
        /// and _data.Name and assigns HeaderTag. The header is docked before the rule list, so it
        /// sits above it.
        /// </summary>
        public StockWarnSecurityListItem(WarnRuleGroup data) {
            _data = data;

            DockPanel dockPanel = new System.Windows.Controls.DockPanel();

            //头部
            dockPanel.AddChild(MakeHeaderPanel(data.Security), Dock.Top);

            //条目
            ItemsPanelListBox = MakeItemsPanel(data);
            dockPanel.AddChild(ItemsPanelListBox, Dock.Top);

            // A 1-unit top border with the themed "Brush.L2" brush separates this block from the
            // one stacked above it.
            BorderThickness = new Thickness(0, 1, 0, 0);
            this.SetBorderBrushKey("Brush.L2");
            Margin = new Thickness(10f, 0, 10f, 0);
            Padding = new Thickness(0, 4, 0, 0);
            Child = dockPanel;
        }


        DockPanel MakeHeaderPanel(Security sec) {
            DockPanel p = new System.Windows.Controls.DockPanel()
            {
                LastChildFill = false,
            };
            // The code comes from the group's Security and the display name from the group's own
            // Name, not from the security.
            HeaderTag = new StockWarnSecurityTag(sec, HeaderConfigs)
            {
                SecurityCode = _data.Security.Code.ToString(),
                SecurityName = _data.Name
            };

            StockWarnIconLabel deleteAllButton = new StockWarnIconLabel("DrawingGroup.StockWarn.Delete", false)
            {
                ToolTip = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("删除")
            };
            // Only the cursor changes on hover: a hand over the icon, then back to an arrow when
            // the mouse leaves.
            deleteAllButton.MouseEnter += (sender, e) =>
            {
                deleteAllButton.Cursor = Cursors.Hand;
            };
            deleteAllButton.MouseLeave += (sender, e) =>
            {
                deleteAllButton.Cursor = Cursors.Arrow;
            };
            deleteAllButton.PreviewMouseLeftButtonDown += DeleteAllButton_PreviewMouseLeftButtonDown;

            p.AddChild(HeaderTag, Dock.Left);
            p.AddChild(deleteAllButton, Dock.Left);

            return p;
        }


        /// <summary>
        /// Runs on mouse-down and awaits each removal in turn. The rules are first copied with
        /// ToList, so the loop is not tied to _data.Rules if that collection changes between
        /// awaits. A failing removal stops the remaining ones, and because the method is async
        /// void, the exception goes to the dispatcher.
        /// </summary>
        async void DeleteAllButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var rules = _data.Rules.ToList();
            foreach (var rule in rules)
            {
                await StockWarnModule.Warn.RemoveRuleAsync(rule.Id);
            }
        }

        ListBox MakeItemsPanel(WarnRuleGroup data) {
            var itemListBox = new System.Windows.Controls.ListBox()
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(-2, 0, 0, 0),
            };
            // Items are built once, in the group's rule order; later rule changes show up only
            // when the owner rebuilds the block.
            foreach (var cond in data.Rules)
            {
                itemListBox.Items.Add(new StockWarnListItem(cond));
            }
            // Raises a MouseWheel event on the ListBox itself, with the same device, timestamp and
            // delta. It bubbles from the ListBox to its ancestors, so an enclosing scroll viewer
            // receives the wheel input.
            itemListBox.PreviewMouseWheel += (sender, e) => {
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender,
                };
                itemListBox.RaiseEvent(eventArg);
            };
            itemListBox.SetBackgroundKey("Brush.F2");
            return itemListBox;
        }
    }
}
