/*
 * Builds and drives three hover popups for a bid/ask board: a three-row panel of money amounts for
 * an order-book gear, the same panel filled from a full-speed list entry, and a commission widget.
 * Initial must run first: it creates the panel and its text blocks, wraps the panel and the widget
 * in blurred containers, and stores the board as Service and its key as Key. The Show methods fill
 * the panel through one of the UpdatePopup overloads, then raise ToolTipPopEvent with IsOpen true
 * on the target element so a handler up the element tree opens it; HideTip raises the same event
 * with IsOpen false. Each amount is price times volume, either for the hovered gear or summed over
 * the gears on each side of it.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.@global;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.BidAskBoard;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Weldalio.Widgets.BidAskBoard.BidAskConstDefine;

using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using Index_sorting = Weldalio.Widgets.Index_sorting;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
namespace Weldalio.Plugins
{ 
    /// <summary>
    /// One panel, one widget and their two containers are built once in Initial and reused by every
    /// later show call; only their contents and visibility change.
    /// </summary>
    public class BidQuickTip : IFullSpeedQuickTip
    {
        #region Stack field defeintion
        /// <summary>
        /// Replaced in Initial by the panel from CreatePopupPanel; UpdatePopup shows or collapses
        /// its children 0 and 2 by position, so the child order must match the rows of textBlocks.
        /// </summary>
        public StackPanel BidAskStack { get; set; } = new StackPanel { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Indexed [row, column]: column 0 is the label docked left, column 1 the money amount
        /// docked right; row 1 is the hovered gear, and rows 0 and 2 hold the sums of the gears on
        /// either side.
        /// </summary>
        TextBlock[,] textBlocks;
        /// <summary>
        /// Blurred wrapper around BidAskStack; it is the Content of both the bid/ask popup and the
        /// full-speed popup.
        /// </summary>
        BlurryUserControl BidAskStackContainer;
        BlurryUserControl CommissionWidgeContainer;
        /// <summary>
        /// Copied from the board's _key in Initial; the value "level2" makes CreateCommissionWidget
        /// use the Level-2 commission fields.
        /// </summary>
        string Key { get; set; }
        #endregion

        /// <summary>
        /// Theme string keys for the bid and sell words that prefix every row label.
        /// </summary>
        const string BidKey = "Common.Action.Bid";
        const string SellKey = "Common.Action.Sel";


        /// <summary>
        /// Show count that makes IsNearestGear use the ten-gear last ask index, and the minimum
        /// length UpdatePopup(int) pads the full-speed list to.
        /// </summary>
        const int BID_ASK_TEN_GEAR = 10;
        const int SELL_TEN_LAST_INDEX = 9;
        /// <summary>
        /// Popup offsets: -7 when IsNearestGear accepts the hovered gear or entry, -27 for every
        /// other one.
        /// </summary>
        const int NEAR_VERTICAL_HEIGHT = -7;

        const int FAR_VERTICAL_HEIGHT = -27;
        /// <summary>
        /// Last ask index for any show count other than ten.
        /// </summary>
        const int SELL_FIVE_LAST_INDEX = 4;
        /// <summary>
        /// One-based index of the first full-speed entry, used for the ascending case in
        /// IsNearestGear(int).
        /// </summary>
        const int FULLSPEED_FIRSTINDEX = 1;
        #region popup element
        public Widget CommissionWidget { get; set; }

        /// <summary>
        /// Set to the board in Initial; UpdatePopup(QuoteField), IsNearestGear(QuoteField) and
        /// HideTip read it.
        /// </summary>
        public IQuickTipInterface Service { get; set; }

        /// <summary>
        /// Read by UpdatePopup(int) and IsNearestGear(int), so it must be assigned before a
        /// full-speed popup is shown.
        /// </summary>
        public IQuickTipFullSpeedInterface FullSpeedService { get; set; }
        /// <summary>
        /// Whether the Tip has been initialized
        /// </summary>
        public bool IsInitialed { get; set; }
        #endregion
        /// <summary>
        /// 初始化浮动框
        /// </summary>
        /// <param name="targetElement"></param>
        public void Initial(NewBidAskBoardMTPlugin targetElement)
        {
            // The out parameter returns the same text blocks the panel holds, so UpdatePopup
            // writes into the visible rows directly.
            BidAskStack = CreatePopupPanel(out textBlocks);
            BidAskStackContainer = CreateContainer(BidAskStack);
            Service = targetElement;
            // Key is assigned here, before CreateCommissionWidget reads this.Key.
            Key = targetElement._key;
            CommissionWidget = CreateCommissionWidget(targetElement.IsDataFromSuperTradeCache);
            CommissionWidgeContainer = CreateContainer(CommissionWidget);
            // The as-cast gives null when the widget doesn't implement that interface, and the
            // board's security_part is then set to null.
            targetElement.security_part = CommissionWidget as Weldalio.Context.ISecuritySettable;

            // Set only after the panel, the widget and both containers exist.
            IsInitialed = true;
        }

        /// <summary>
        /// Create a blurry container for a content element
        /// </summary>
        internal static BlurryUserControl CreateContainer(FrameworkElement content)
        {
            // Shared by the bid/ask panel and the commission widget; the border adds a 1-pixel
            // themed frame and 4 pixels of padding around the content.
            var innerBorder = new Border
            {
                BorderThickness = new Thickness(1),
                Padding = new Thickness(4),
                VerticalAlignment = VerticalAlignment.Center,
                Child = content
            };
            innerBorder.SetBorderBrushKey(BrushKeys.L2);

            var Blurry = new BlurryUserControl
            {
                BorderThickness = new Thickness(0),
                Magnification = 0.25,
                BlurRadius = 5,
                Content = innerBorder,
                Padding = new Thickness(4),
            };

            // Keeps the outer control's height tied to the content: with the padding of 4 on every
            // side, a border 60 high gives a height of 60 + 4 + 4 = 68.
            innerBorder.SizeChanged += (sender, e) =>
            {
                Blurry.Height = e.NewSize.Height + Blurry.Padding.Top + Blurry.Padding.Right;
            };

            // Background is the F3 brush at the Opacity7 level, so the blur shows through it.
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            return Blurry;
        }

        /// <summary>
        /// 如果浮动框鼠标进入隐藏了浮动框，就必须发出关闭浮动框的信号 ，告知窗口关闭所有已打开浮动框
        /// </summary>
        public void HideTip()
        {
            // Service is the board stored in Initial; when it is null or not a FrameworkElement,
            // no event is raised.
            FrameworkElement TargetElement = (Service as FrameworkElement);
            if (TargetElement != null)
            {
                GlobalTipRoutedEventArgs tipArgs = new GlobalTipRoutedEventArgs();
                tipArgs.RoutedEvent = Weldalio.Sdk.global.GlobalTipRoutedEvents.ToolTipPopEvent;
                // IsOpen false asks the handler of ToolTipPopEvent to close the open tips.
                tipArgs.IsOpen = false;
                TargetElement.RaiseEvent(tipArgs);
            }
        }

        /// <summary>
        /// 盘口浮动框是否显示
        /// </summary>
        /// <returns></returns>
        public bool IsBidAskFloatVisible()
        {
            // Returns false before Initial, while the container is still null.
            return BidAskStackContainer != null && BidAskStackContainer.IsVisible;
        }
        /// <summary>
        /// Create Popup ContentPanel
        /// </summary>
        internal static StackPanel CreatePopupPanel(out TextBlock[,] textBlocks)
        {
            // Three rows of label and value; the rows stay in this order because UpdatePopup
            // addresses them as children 0, 1 and 2.
            textBlocks = new TextBlock[3, 2];
            var BidAskStack = new StackPanel();
            for (int i = 0; i < 3; i++)
            {
                // LastChildFill false keeps the right-docked value at the right edge instead of
                // stretching it; the width of 120 matches the commission widget.
                var ItemPanel = new DockPanel { LastChildFill = false, Width = 120 };
                textBlocks[i, 0] = new TextBlock();
                textBlocks[i, 1] = new TextBlock();
                ItemPanel.AddChild(textBlocks[i, 0], Dock.Left);
                ItemPanel.AddChild(textBlocks[i, 1], Dock.Right);

                BidAskStack.Children.Add(ItemPanel);
            }
            return BidAskStack;
        }

        /// <summary>
        /// create the commission widget.
        /// </summary>
        /// <returns></returns>
        private Widget CreateCommissionWidget(bool IsDataFromSuperTradeCache)
        {
            // Creates the security brief widget, sized and aligned to sit inside the blurred
            // container with a transparent background.
            Widget CommissionWidget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            CommissionWidget.Width = 120;
            CommissionWidget.HorizontalAlignment = HorizontalAlignment.Center;
            CommissionWidget.VerticalAlignment = VerticalAlignment.Center;
            CommissionWidget.Padding = new Thickness(0);
            CommissionWidget.SetBackgroundKey(BrushKeys.Transparent); // transparent
            CommissionWidget.CastGroup = WidgetGroups.InLayout;
            // The flag is only ever set to true here; when the board's value is false the widget
            // keeps its own setting.
            if (IsDataFromSuperTradeCache)
            {
                (CommissionWidget as ITradeInterface).IsDataFromSuperTradeCache = true;
            }

            var fieldAndLayouts = CommissionWidget as IFieldLayoutsSettable;
            // Level-2 boards get the Level-2 ratio and difference fields built with their own
            // labels; every other key uses the standard pair. The layout has one column and two
            // rows, with a number format and then a percentage format, and field names hidden.
            fieldAndLayouts.fields_and_layouts = new SecurityFieldAndLayouts
            {
                Fields = this.Key == "level2" ? new List<Field>() { new QuoteField(QuoteFields.Level2commission_ratio.FieldID, "委比", FieldDataType.Number, TradeClass.Cash), new QuoteField(QuoteFields.Level2commission_difference.FieldID, "委差", FieldDataType.Number, TradeClass.Cash) } : new List<Field> { QuoteFields.commission_ratio, QuoteFields.commission_difference },
                LabelLayout = { column_count = 1, row_count = 2, label_configs = new List<LabelConfig> { new LabelConfig(dx: double.NaN, color: FieldValueColor.FieldColor, format: FieldValueFormat.number, field_name_color: FieldValueColor.FieldColor, show_field_name: false), new LabelConfig(dx: double.NaN, color: FieldValueColor.FieldColor, format: FieldValueFormat.percentage, field_name_color: FieldValueColor.FieldColor, show_field_name: false) } },
            };
            return CommissionWidget;
        }

        /// <summary>
        /// 买方全速栏或者買方五檔指示是否最近一檔。
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private bool IsNearestGear(QuoteField field)
        {
            // Picks ask index 9 when the board shows ten gears and 4 for any other count, so the
            // last shown ask or the first bid counts as nearest; with five gears, ask[4] and
            // bid[0] return true.
            return field.Equals(ask_price_filed_id[Service.GetShowCount == BID_ASK_TEN_GEAR ? SELL_TEN_LAST_INDEX : SELL_FIVE_LAST_INDEX]) || field.Equals(bid_price_filed_id[0]);
        }

        private bool IsNearestGear(int index)
        {
            // index is one-based: in descending order the last entry counts as nearest, in
            // ascending order the first. The count here is the service's own cache count, without
            // the padding to ten that UpdatePopup(int) adds.
            return this.FullSpeedService.IndexSorting == Index_sorting.discending && index == FullSpeedService.GetDataCach().Count || this.FullSpeedService.IndexSorting == Index_sorting.ascending && index == FULLSPEED_FIRSTINDEX;
        }

        /// <summary>
        /// 顯示盤口浮動框
        /// </summary>
        /// <param name="targetElement"></param>
        /// <param name="PopupField"></param>
        public void ShowBidAskStack(FrameworkElement targetElement, QuoteField PopupField)
        {
            // Clearing the height lets the container take the size of the new rows; the
            // SizeChanged handler from CreateContainer then sets an explicit height again.
            BidAskStackContainer.Height = double.NaN;
            // Generate the popup's content
            UpdatePopup(PopupField);

            GlobalTipRoutedEventArgs args = new GlobalTipRoutedEventArgs();
            args.RoutedEvent = Weldalio.Sdk.global.GlobalTipRoutedEvents.ToolTipPopEvent;
            // The popup opens to the left of the hovered element.
            args.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            // 浮動框在五檔指示控件的左侧靠下标显示
            args.VerticalOffset = IsNearestGear(PopupField) ? NEAR_VERTICAL_HEIGHT : FAR_VERTICAL_HEIGHT; 
            args.Content = BidAskStackContainer;
            args.PlacementTarget = targetElement;
            args.IsOpen = true;
            // remember to raise the events
            targetElement.RaiseEvent(args);
        }
        /// <summary>
        ///  顯示全速浮動框
        /// </summary>
        /// <param name="targetElement"></param>
        /// <param name="index"></param>
        public void ShowFullSpeedStack(FrameworkElement targetElement, int index)
        {
            // Uses the default needResizeContainer, so the height is cleared before the rows
            // change.
            UpdatePopup(index);

            GlobalTipRoutedEventArgs args = new GlobalTipRoutedEventArgs();
            args.RoutedEvent = Weldalio.Sdk.global.GlobalTipRoutedEvents.ToolTipPopEvent;
            args.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            args.VerticalOffset = IsNearestGear(index) ? NEAR_VERTICAL_HEIGHT : FAR_VERTICAL_HEIGHT;
            args.Content = BidAskStackContainer;
            args.PlacementTarget = targetElement;
            args.IsOpen = true;
            // remember to raise the events
            targetElement.RaiseEvent(args);
        }
        /// <summary>
        /// 費率浮動框
        /// </summary>
        /// <param name="targetElement"></param>
        public void ShowCommissionWidget(FrameworkElement targetElement)
        {
            // Unlike the other two popups, this one gets no VerticalOffset.
            CommissionWidgeContainer.VerticalAlignment = VerticalAlignment.Top;
            GlobalTipRoutedEventArgs args = new GlobalTipRoutedEventArgs();
            args.RoutedEvent = Weldalio.Sdk.global.GlobalTipRoutedEvents.ToolTipPopEvent;
            args.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            args.Content = CommissionWidgeContainer;
            args.PlacementTarget = targetElement;
            args.IsOpen = true;
            // remember to raise the events
            targetElement.RaiseEvent(args);
        }

        /// <summary>
        /// Updates the content of the popup on this object and places the panel in the content-container. Then notifies the widget to open it.
        /// </summary>
        public void UpdatePopup(QuoteField field)
        {
            // In mode "500" nothing is written, so the rows keep whatever the last update put in
            // them, and ShowBidAskStack still opens the popup.
            if (Service.ShowMode == "500")
            {
                return;
            }
            // need is the hovered gear's amount; sum1 collects the gears with a higher index than
            // the hovered one, sum2 those with a lower index.
            double need = 0d, sum1 = 0d, sum2 = 0d;
            string sum1Label = string.Empty , sum2Label = string.Empty ,label = string.Empty;
            string bid = UI.Theme.Strings[BidKey], sell = UI.Theme.Strings[SellKey];
            // Only the first GetShowCount gears of each list take part in the sums.
            int masterGearCount = Service.GetShowCount;
            if (ask_price_filed_id.Contains(field))
            {
                #region price is in ask zone

                #region 计算 sum1 sum2 need
                // With five gears and the field at ask index 2: need is price times count of gear
                // 2, sum1 covers gears 3 and 4 labelled Sell(4-5), sum2 covers gears 0 and 1
                // labelled Sell(1-2), and the middle label is Sell(3).
                for (int i = 0; i < masterGearCount; i++)
                {
                    // A field beyond the first masterGearCount entries never matches, so need
                    // stays 0, every gear adds to sum2 and the labels stay empty.
                    if (ask_price_filed_id.ToList().IndexOf(field) == i)
                    {
                        need = Service.GetValue(ask_price_filed_id[i]) * Service.GetValue(ask_count_filed_id[i]);
                        // Each label describes the other sum: sum2Label names gears i+2 to the
                        // count, which sum1 covers, and sum1Label names gears 1 to i, which sum2
                        // covers. When i + 2 equals the count the range is one gear, as in
                        // Sell(5); i equal to 1 gives Sell(1).
                        sum2Label = i + 2 == masterGearCount ? $"{sell}({i + 2})" : $"{sell}({i + 2}-{masterGearCount})";
                        sum1Label = i == 1 ? sell + "(1)" : $"{sell}(1-{i})";
                        label = $"{sell}({i + 1})";
                    }
                    else if (ask_price_filed_id.ToList().IndexOf(field) < i)
                    {
                        sum1 += Service.GetValue(ask_price_filed_id[i]) * Service.GetValue(ask_count_filed_id[i]);
                    }
                    else
                    {
                        sum2 += Service.GetValue(ask_price_filed_id[i]) * Service.GetValue(ask_count_filed_id[i]);
                    }
                }
                #endregion

                // Row 0 shows the higher-index gears; it is collapsed for the last shown ask,
                // where nothing lies above it.
                if (!field.Equals(ask_price_filed_id[masterGearCount - 1]))
                {
                    // sum1 cas not the maximum gear
                    textBlocks[0, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum2Label);
                    textBlocks[0, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum1);
                    textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                {
                    // hide it
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
                }
                // Row 1 is never collapsed here, so it always shows the hovered gear.
                textBlocks[1, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(label);
                textBlocks[1, 0].SetForegroundKey(BrushKeys.Green6);
                textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, need);
                textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);

                // Row 2 shows the lower-index gears and is collapsed for ask[0].
                if (!field.Equals(ask_price_filed_id[0]))
                {
                    // sum2 is not the minimal gear value
                    textBlocks[2, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum1Label);
                    textBlocks[2, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum2);
                    textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                {
                    // hide it
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
                }
                #endregion
                // Ends here so the bid-zone code below runs only for fields not in the ask list.
                return;
            }
            #region price is in bid zone
            // Same split as the ask zone. A field found in neither list gives IndexOf -1, so every
            // gear adds to sum1, need stays 0 and the labels stay empty.
            for (int i = 0; i < masterGearCount; i++)
            {
                if (bid_price_filed_id.ToList().IndexOf(field) == i)
                {
                    need = Service.GetValue(bid_price_filed_id[i]) * Service.GetValue(bid_count_filed_id[i]);
                    // Labels are mirrored as in the ask zone: sum1Label names gears i+2 to the
                    // count (sum1), sum2Label gears 1 to i (sum2).
                    sum1Label = i + 2 == masterGearCount ? $"{bid}({i + 2})" : $"{bid}({i + 2}-{masterGearCount})";
                    sum2Label = i == 1 ? bid + "(1)" : $"{bid}(1-{i})";
                    label = $"{bid}({i + 1})";
                }
                else if (bid_price_filed_id.ToList().IndexOf(field) < i)
                {
                    sum1 += Service.GetValue(bid_price_filed_id[i]) * Service.GetValue(bid_count_filed_id[i]);
                }
                else
                {
                    sum2 += Service.GetValue(bid_price_filed_id[i]) * Service.GetValue(bid_count_filed_id[i]);
                }
            }
            // Unlike the ask zone, row 0 here shows the lower-index gears with sum2 and is
            // collapsed for bid[0].
            if (!field.Equals(bid_price_filed_id[0]))
            {
                // sum1 can not the minimal gear
                textBlocks[0, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum2Label);
                // Bid rows use the red brushes where ask rows use green.
                textBlocks[0, 0].SetForegroundKey(BrushKeys.Red5);
                textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum2);
                textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
            }
            else
            {
                // hide it
                (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
            }
            textBlocks[1, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(label);
            textBlocks[1, 0].SetForegroundKey(BrushKeys.Red6);
            textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, need);
            textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);

            // Row 2 shows the higher-index gears with sum1 and is collapsed for the last shown
            // bid.
            if (!field.Equals(bid_price_filed_id[masterGearCount - 1]))
            {
                // sum2 is not the max gear value
                textBlocks[2, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum1Label);
                textBlocks[2, 0].SetForegroundKey(BrushKeys.Red5);
                textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum1);
                textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
            }
            else
            {
                // hide it
                (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
            }
            #endregion
        }
        /// <summary>
        /// Fills the same three rows from the full-speed list for a one-based index; descending
        /// order uses the sell prefix and green brushes, ascending order the bid prefix and red
        /// brushes.
        /// </summary>
        public void UpdatePopup(int index, bool needResizeContainer = true)
        {
            // Callers passing false keep the container's current height.
            if (needResizeContainer)
            {
                BidAskStackContainer.Height = double.NaN;
            }
            string bid = UI.Theme.Strings[BidKey], sell = UI.Theme.Strings[SellKey];
            // ToList builds a new list, so the padding added below does not grow the list
            // GetDataCach returned.
            var DataCach = FullSpeedService.GetDataCach().ToList();
            // Entries whose latest price is double.MaxValue or double.MinValue get 0 instead, so
            // they add nothing to any amount.
            foreach (var item in DataCach.FindAll(x => x[QuoteFields.latest].ValueAsDouble() == double.MaxValue || x[QuoteFields.latest].ValueAsDouble() == double.MinValue))
            {
                item[QuoteFields.latest] = new FieldValue(0d);
            }
            // A list of 6 gets 4 zero entries and a count of 10, which the labels and the
            // row-hiding checks then use; a list longer than ten is left as it is.
            while (DataCach.Count < BID_ASK_TEN_GEAR)
            {
                DataCach.Add(new Dictionary<Weldalio.Core.Field, FieldValue> { { QuoteFields.latest, new FieldValue(0d) }, { QuoteFields.transaction_volume, new FieldValue(0d) } });
            }

            double need = 0d, sum1 = 0d, sum2 = 0d;
            string sum1Label = string.Empty, sum2Label = string.Empty, label = string.Empty;
            if (this.FullSpeedService.IndexSorting == Index_sorting.discending)
            {
                #region 计算 sum1 sum2 need
                // With ten entries and index 3: need is entry 2's price times volume, sum1 covers
                // entries 3 to 9 labelled Sell(4-10), sum2 covers entries 0 and 1 labelled
                // Sell(1-2), and the middle label is Sell(3).
                for (int i = 0; i < DataCach.Count; i++)
                {
                    // An index of 0 or one above the count matches no entry, so need stays 0 and
                    // the labels stay empty.
                    if (index - 1 == i)
                    {
                        need = DataCach[i][QuoteFields.latest].ValueAsDouble() * DataCach[i][QuoteFields.transaction_volume].ValueAsDouble();
                        sum2Label = i + 2 == DataCach.Count ? $"{sell}({i + 2})" : $"{sell}({i + 2}-{DataCach.Count})";
                        sum1Label = i == 1 ? sell + "(1)" : $"{sell}(1-{i})";
                        label = $"{sell}({i + 1})";
                    }
                    else if (index - 1 < i)
                    {
                        sum1 += DataCach[i][QuoteFields.latest].ValueAsDouble() * DataCach[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                    else
                    {
                        sum2 += DataCach[i][QuoteFields.latest].ValueAsDouble() * DataCach[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                }
                #endregion

                // Row 0 shows the later entries with sum1 and is collapsed for the last entry of
                // the padded list.
                if (index != DataCach.Count)
                {
                    // sum1 cas not the maximum gear
                    textBlocks[0, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum2Label);
                    textBlocks[0, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum1);
                    textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                {
                    // hide it
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
                }
                textBlocks[1, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(label);
                textBlocks[1, 0].SetForegroundKey(BrushKeys.Green6);
                textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, need);
                textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);
                (BidAskStack.Children[1] as DockPanel).Visibility = Visibility.Visible;

                // Row 2 shows the earlier entries with sum2 and is collapsed for the first entry.
                if (index != 1)
                {
                    // sum2 is not the minimal gear value
                    textBlocks[2, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum1Label);
                    textBlocks[2, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum2);
                    textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                {
                    // hide it
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
                }
            }
            else 
            {
                #region 计算 sum1 sum2 need
                // Same split as the descending branch, with the bid prefix; sum1 holds entries
                // after the index and sum2 entries before it.
                for (int i = 0; i < DataCach.Count; i++)
                {
                    if (index - 1 == i)
                    {
                        need = DataCach[i][QuoteFields.latest].ValueAsDouble() * DataCach[i][QuoteFields.transaction_volume].ValueAsDouble();
                        sum2Label = i + 2 == DataCach.Count ? $"{bid}({i + 2})" : $"{bid}({i + 2}-{DataCach.Count})";
                        sum1Label = i == 1 ? bid + "(1)" : $"{bid}(1-{i})";
                        label = $"{bid}({i + 1})";
                    }
                    else if (index - 1 < i)
                    {
                        sum1 += DataCach[i][QuoteFields.latest].ValueAsDouble() * DataCach[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                    else
                    {
                        sum2 += DataCach[i][QuoteFields.latest].ValueAsDouble() * DataCach[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                }
                #endregion

                // Ascending order puts the earlier entries on row 0, labelled by sum1Label and
                // showing sum2, and collapses that row for the first entry.
                if (index != 1)
                {
                    // sum1 can not the minimal gear
                    textBlocks[0, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum1Label);
                    textBlocks[0, 0].SetForegroundKey(BrushKeys.Red5);
                    textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum2);
                    textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                {
                    // hide it
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
                }
                textBlocks[1, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(label);
                textBlocks[1, 0].SetForegroundKey(BrushKeys.Red6);
                textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, need);
                textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);

                // Row 2 shows the later entries, labelled by sum2Label and showing sum1, and is
                // collapsed for the last entry of the padded list.
                if (index != DataCach.Count)
                {
                    // sum2 is not the max gear value
                    textBlocks[2, 0].Text = UI.Theme.Languages.GetCurrentLanguageText(sum2Label);
                    textBlocks[2, 0].SetForegroundKey(BrushKeys.Red5);
                    textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.MoneyAmount, sum1);
                    textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                {
                    // hide it
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
