/*
 * Builds and drives a hover tooltip for the bid/ask board. Initial finds the shared GlobalToolTip
 * among the board's parents, builds a three-row text panel and a commission brief widget, and
 * wraps each one in a blurred, bordered container. The Show methods point the tooltip at a target
 * element, choose or fill its content and open it, while HideTip closes it. Both UpdatePopup
 * overloads split price-times-volume values into the levels before the chosen one, the chosen
 * level and the levels after it. They write labels and sums into the shared textBlocks grid and
 * collapse rows that would be empty. Nothing works until Initial has found a GlobalToolTip; every
 * Show and update method returns early while it is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.@global;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using IGloabalTipInterface = Weldalio.Sdk.IGloabalTipInterface;
using GlobalToolTip = Weldalio.Sdk.Controls.GlobalToolTip;
namespace Weldalio.Widgets.BidAskBoard {
    public class BidQuickTip : IFullSpeedQuickTip
    {
        /// <summary>
        /// Replaced in Initial by the panel from CreatePopupPanel. UpdatePopup toggles rows through
        /// Children[0] to Children[2], so this panel must hold those three DockPanels.
        /// </summary>
        public StackPanel BidAskStack { get; set; } = new StackPanel { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Indexed [row, column]: column 0 holds the label and column 1 the formatted sum. Row 1 is
        /// the chosen level; rows 0 and 2 are the ranges on either side of it.
        /// </summary>
        private TextBlock[,] textBlocks;
        /// <summary>
        /// Becomes GlobalTip.Content for both bid/ask and full-speed popups; ShowCommissionWidget
        /// swaps in the other container.
        /// </summary>
        private BlurryUserControl BidAskStackContainer;
        private BlurryUserControl CommissionWidgeContainer;
        const string BidKey = "Common.Action.Bid";
        const string SellKey = "Common.Action.Sel";
        private string Key { get; set; }
        public GlobalToolTip GlobalTip { get; set; }
        public Widget CommissionWidget { get; set; }
        public IQuickTipInterface Service { get; set; }
        public IQuickTipFullSpeedInterface FullSpeedService { get; set; }
        /// <summary>
        /// Set only once Initial gets past the GlobalTip check; it stays false when no parent
        /// supplies a tooltip.
        /// </summary>
        public bool IsInitialed { get; set; }
        public void Initial(NewBidAskBoardWidget targetElement)
        {

            // The tooltip is shared through the nearest parent implementing IGloabalTipInterface.
            // Without one, Initial stops here and leaves every other member unset.
            GlobalTip = targetElement.get_nearest_parent_with_type<IGloabalTipInterface>()?.GlobalTip;
            if (this.GlobalTip == null)
                return;
            // GlobalTip is assigned above before any container is built, because CreateContainer
            // reads it to pick the blur source.
            BidAskStack = CreatePopupPanel(out textBlocks);
            BidAskStackContainer = CreateContainer(BidAskStack);
            this.Service = targetElement;
            // Key is assigned before CreateCommissionWidget reads it.
            Key = targetElement._key;
            CommissionWidget = CreateCommissionWidget(targetElement.IsDataFromSuperTradeCache);
            CommissionWidgeContainer = CreateContainer(CommissionWidget);
            // The as cast yields null when the widget does not implement ISecuritySettable.
            targetElement.security_part = CommissionWidget as ISecuritySettable;
            IsInitialed = true;
        }


        /// <summary>
        /// Wraps content in a 1px, L2-bordered Border with 4px padding, then in a BlurryUserControl
        /// at 0.25 magnification and blur radius 5 with a semi-opaque F3 background.
        /// </summary>
        internal BlurryUserControl CreateContainer(FrameworkElement content)
        {
            var container = new Border
            {
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(4),
                Child = content
            };
            container.SetBorderBrushKey(BrushKeys.L2);
            var Blurry = new BlurryUserControl
            {
                BorderThickness = new Thickness(0),
                Magnification = 0.25,
                BlurRadius = 5,
                Content = container,
                Padding = new Thickness(4)
            };
            // The blur source is the first child of the Grid that holds the tooltip, so that Grid
            // must have at least one child. When the tooltip's parent is not a Grid, no blur
            // source is set.
            if (this.GlobalTip != null)
            {
                if (this.GlobalTip.Parent is Grid grid)
                {
                    Blurry.BlurContainer = grid.Children[0];
                }
            }
            // Ties the outer height to the border's height plus the outer padding. With the 4px
            // padding, a 60px border gives 68px.
            container.SizeChanged += (sender, e) =>
                {
                    Blurry.Height = e.NewSize.Height + Blurry.Padding.Top + Blurry.Padding.Right;
                };
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            return Blurry;
        }

        public void HideTip()
        {
            if (this.GlobalTip != null)
                this.GlobalTip.IsOpen = false;
        }

        public bool IsBidAskFloatVisible()
        {
            return BidAskStackContainer != null && BidAskStackContainer.IsVisible;
        }

        /// <summary>
        /// Builds three rows, each 120px wide: a DockPanel with a label block and a value block
        /// docked right. LastChildFill false stops the right-docked value block from stretching
        /// over the row.
        /// </summary>
        internal StackPanel CreatePopupPanel(out TextBlock[,] textBlocks)
        {
            textBlocks = new TextBlock[3, 2];
            var panel = new StackPanel();
            for (int i = 0; i < 3; i++)
            {
                var line = new DockPanel { LastChildFill = false, Width = 120 };
                textBlocks[i, 0] = new TextBlock();
                textBlocks[i, 1] = new TextBlock();
                line.AddChild(textBlocks[i, 0]);
                line.AddChild(textBlocks[i, 1], Dock.Right);
                panel.Children.Add(line);
            }
            return panel;
        }

        /// <summary>
        /// Builds a SecurityBrief widget that shows two commission fields in one column of two
        /// rows. Its width of 120 matches the popup rows.
        /// </summary>
        private Widget CreateCommissionWidget(bool IsDataFromSuperTradeCache)
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            widget.Width = 120;
            widget.HorizontalAlignment = HorizontalAlignment.Center;
            widget.VerticalAlignment = VerticalAlignment.Center;
            widget.Padding = new Thickness(0);
            widget.SetBackgroundKey(BrushKeys.Transparent);
            widget.CastGroup = WidgetGroups.InLayout;
            if (IsDataFromSuperTradeCache)
                (widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            var quotes_config = widget as IFieldLayoutsSettable;
            // Key "level2" selects the Level2 commission ratio and difference as cash number
            // fields; any other key uses the plain commission fields.
            var stockConfig = new SecurityFieldAndLayouts
            {
                Fields = Key == "level2" ? new System.Collections.Generic.List<Field>() { new QuoteField(QuoteFields.Level2commission_ratio.FieldID, "委比", FieldDataType.Number, TradeClass.Cash), new QuoteField(QuoteFields.Level2commission_difference.FieldID, "委差", FieldDataType.Number, TradeClass.Cash) } :
                new System.Collections.Generic.List<Field>() { QuoteFields.commission_ratio, QuoteFields.commission_difference }
            };
            stockConfig.LabelLayout.column_count = 1;
            stockConfig.LabelLayout.row_count = 2;
            // One label config per field, in field order: the first is formatted as a ratio, the
            // second as an amount.
            stockConfig.LabelLayout.label_configs = new System.Collections.Generic.List<LabelConfig>
            {new LabelConfig(double.NaN, true, FieldValueColor.PositiveNegativeWithoutLimit, FieldValueFormat.Ratio, FieldValueColor.Default, false),
                new LabelConfig(double.NaN, true, FieldValueColor.PositiveNegativeWithoutLimit, FieldValueFormat.Amount, FieldValueColor.Default, false) };
            quotes_config.fields_and_layouts = stockConfig;
            return widget;
        }

        /// <summary>
        /// Clears the container's explicit height so it sizes to content again, fills the rows for
        /// PopupField, then opens the tooltip to the left of targetElement.
        /// </summary>
        public void ShowBidAskStack(FrameworkElement targetElement, QuoteField PopupField)
        {
            if (this.GlobalTip == null)
                return;

            this.BidAskStackContainer.Height = double.NaN;
            this.GlobalTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            // -7 is used for the last shown ask level (index 9 of ten, or 4 of five) and for the
            // first bid level; all others use -27. With ShowCount 5 or 10, these are the fields
            // for which UpdatePopup collapses row 0, leaving a two-row popup.
            this.GlobalTip.VerticalOffset = (PopupField.Equals(BidAskConstDefine.ask_price_filed_id[Service.GetShowCount == 10 ? 9 : 4]) ||
                PopupField.Equals(BidAskConstDefine.bid_price_filed_id[0])) ? -7 : -27;
            UpdatePopup(PopupField);
            this.GlobalTip.Content = BidAskStackContainer;
            this.GlobalTip.PlacementTarget = targetElement;
            this.GlobalTip.IsOpen = true;
        }

        /// <summary>
        /// Works like ShowBidAskStack for the full-speed list, except that the vertical offset is
        /// set inside UpdatePopup(int) from the sort order and index.
        /// </summary>
        public void ShowFullSpeedStack(FrameworkElement targetElement, int index)
        {
            if (GlobalTip == null)
                return;
            UpdatePopup(index);
            this.GlobalTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            this.GlobalTip.Content = BidAskStackContainer;
            this.GlobalTip.PlacementTarget = targetElement;
            this.GlobalTip.IsOpen = true;
        }

        /// <summary>
        /// Shows the commission brief instead of the bid/ask rows, aligned to the top of its slot.
        /// </summary>
        public void ShowCommissionWidget(FrameworkElement targetElement)
        {
            if (this.GlobalTip == null)
                return;
            this.CommissionWidgeContainer.VerticalAlignment = VerticalAlignment.Top;
            this.GlobalTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            this.GlobalTip.Content = CommissionWidgeContainer;
            this.GlobalTip.PlacementTarget = targetElement;
            this.GlobalTip.UpdatePosition();
            this.GlobalTip.IsOpen = true;
        }

        /// <summary>
        /// Fills the three rows for an ask or bid price field. The field's position j in its price
        /// list splits levels 0 to ShowCount-1, each valued as price times count. Level j alone
        /// gives BidValue, levels after j sum into BetweenBid, and levels before j sum into
        /// AskValue. Nothing is updated when ShowMode is "500".
        /// </summary>
        public void UpdatePopup(QuoteField field, bool needResizeContainer = true)
        {
            if (Service.ShowMode == "500" || this.GlobalTip == null)
                return;
            double BidValue = 0;
            double BetweenBid = 0;
            double AskValue = 0;
            string Bidtext = String.Empty;
            string Askstext = String.Empty;
            string Betweentext = String.Empty;
            int ShowCount = Service.GetShowCount;
            string BidTextGet = Theme.Strings["Common.Action.Bid"];
            string SellTextGet = Theme.Strings["Common.Action.Sel"];
            // On the ask side, row 0 (deeper levels) sits on top and row 2 (nearer levels) at the
            // bottom. For example, with ShowCount 5 and j = 2, row 0 reads the sell label with
            // (4-5) and sums levels 4 and 5. Row 1 shows (3) with level 3 alone, and row 2 shows
            // (1-2) with levels 1 and 2.
            if (BidAskConstDefine.ask_price_filed_id.Contains(field))
            {
                for (int i = 0; i < ShowCount; i++)
                {
                    if (BidAskConstDefine.ask_price_filed_id.ToList().IndexOf(field) == i)
                    {
                        BidValue = Service.GetValue(BidAskConstDefine.ask_price_filed_id[i]) * Service.GetValue(BidAskConstDefine.ask_count_filed_id[i]);
                        // When j + 2 == ShowCount only one deeper level remains, so a single
                        // number is shown; likewise j == 1 gives (1) rather than (1-1).
                        Askstext = i + 2 == ShowCount ? $"{SellTextGet}({i + 2})" : $"{SellTextGet}({i + 2}-{ShowCount})";
                        Betweentext = i == 1 ? SellTextGet + "(1)" : $"{SellTextGet}(1-{i})";
                        Bidtext = $"{SellTextGet}({i + 1})";
                    }
                    else if (BidAskConstDefine.ask_price_filed_id.ToList().IndexOf(field) < i)
                    {
                        BetweenBid += Service.GetValue(BidAskConstDefine.ask_price_filed_id[i]) * Service.GetValue(BidAskConstDefine.ask_count_filed_id[i]);
                    }
                    else
                    {
                        AskValue += Service.GetValue(BidAskConstDefine.ask_price_filed_id[i]) * Service.GetValue(BidAskConstDefine.ask_count_filed_id[i]);
                    }
                }
                // The deepest shown level has nothing beyond it, so row 0 is collapsed.
                if (!field.Equals(BidAskConstDefine.ask_price_filed_id[ShowCount - 1]))
                {
                    textBlocks[0, 0].Text = Theme.Languages.GetCurrentLanguageText(Askstext, false);
                    textBlocks[0, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BetweenBid);
                    textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
                textBlocks[1, 0].Text = Theme.Languages.GetCurrentLanguageText(Bidtext, false);
                textBlocks[1, 0].SetForegroundKey(BrushKeys.Green6);
                textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BidValue);
                textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);
                // The first level has nothing before it, so row 2 is collapsed.
                if (!field.Equals(BidAskConstDefine.ask_price_filed_id[0]))
                {
                    textBlocks[2, 0].Text = Theme.Languages.GetCurrentLanguageText(Betweentext, false);
                    textBlocks[2, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, AskValue);
                    textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
                }

                else
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
            }
            else
            {
                // The bid side mirrors the ask side with rows swapped: row 0 shows the nearer
                // levels and row 2 the deeper ones, in red brushes instead of green. A field in
                // neither price list gives IndexOf -1, so every level is added to BetweenBid and
                // the labels stay empty.
                for (int i = 0; i < ShowCount; i++)
                {
                    if (BidAskConstDefine.bid_price_filed_id.ToList().IndexOf(field) == i)
                    {
                        BidValue = Service.GetValue(BidAskConstDefine.bid_price_filed_id[i]) * Service.GetValue(BidAskConstDefine.bid_count_filed_id[i]);
                        Askstext = i + 2 == ShowCount ? $"{BidTextGet}({i + 2})" : $"{BidTextGet}({i + 2}-{ShowCount})";
                        Betweentext = i == 1 ? BidTextGet + "(1)" : $"{BidTextGet}(1-{i})";
                        Bidtext = $"{BidTextGet}({i + 1})";
                    }
                    else if (BidAskConstDefine.bid_price_filed_id.ToList().IndexOf(field) < i)
                    {
                        BetweenBid += Service.GetValue(BidAskConstDefine.bid_price_filed_id[i]) * Service.GetValue(BidAskConstDefine.bid_count_filed_id[i]);
                    }
                    else
                    {
                        AskValue += Service.GetValue(BidAskConstDefine.bid_price_filed_id[i]) * Service.GetValue(BidAskConstDefine.bid_count_filed_id[i]);
                    }
                }

                // Row 0 is collapsed for the first bid level, which has no nearer levels.
                if (!field.Equals(BidAskConstDefine.bid_price_filed_id[0]))
                {
                    textBlocks[0, 0].Text = Theme.Languages.GetCurrentLanguageText(Betweentext, false);
                    textBlocks[0, 0].SetForegroundKey(BrushKeys.Red5);
                    textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, AskValue);
                    textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                    (BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
                textBlocks[1, 0].Text = Theme.Languages.GetCurrentLanguageText(Bidtext, false);
                textBlocks[1, 0].SetForegroundKey(BrushKeys.Red6);
                textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BidValue, null);
                textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);
                // Row 2 is collapsed for the deepest shown bid level.
                if (!field.Equals(BidAskConstDefine.bid_price_filed_id[ShowCount - 1]))
                {
                    textBlocks[2, 0].Text = Theme.Languages.GetCurrentLanguageText(Askstext, false);
                    textBlocks[2, 0].SetForegroundKey(BrushKeys.Red5);
                    textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BetweenBid);
                    textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                    (BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Measures the container's content with unlimited space and sets the container to the
        /// resulting desired height. The content must be a FrameworkElement, or the cast yields
        /// null.
        /// </summary>
        private void ResetContainerSize(BlurryUserControl container)
        {
            var content = container.Content as FrameworkElement;
            content.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            container.Height = content.DesiredSize.Height;
        }

        /// <summary>
        /// Full-speed variant: index is 1-based into the cached rows, and each row is valued as
        /// latest price times transaction volume. The split and the labels follow the QuoteField
        /// overload, with data.Count in place of ShowCount and index - 1 as the chosen position.
        /// </summary>
        public void UpdatePopup(int index, bool needResizeContainer = true)
        {
            if (this.GlobalTip == null)
                return;
            // NaN clears the explicit height so the container sizes to its content again; the
            // SizeChanged handler from CreateContainer then sets a new height.
            if (needResizeContainer)
                this.BidAskStackContainer.Height = double.NaN;
            string BidTextGet = Theme.Strings["Common.Action.Bid"];
            string SellTextGet = Theme.Strings["Common.Action.Sel"];
            // ToList copies only the list, so the zeroing below writes into the same dictionaries
            // that GetDataCach returned.
            var data = FullSpeedService.GetDataCach().ToList();
            foreach (var e in data)
            {
                // Rows whose latest price is double.MaxValue or double.MinValue get 0.0, so their
                // product with a finite volume is zero.
                if (e[QuoteFields.latest].ValueAsDouble() != double.MaxValue && e[QuoteFields.latest].ValueAsDouble() != double.MinValue)
                    continue;
                e[QuoteFields.latest] = new FieldValue(0.0);
            }
            // Pads the list to at least ten rows with zero latest price and volume, the only two
            // keys read below. A list already longer than ten is kept whole.
            while (data.Count < 10)
            {
                //补充代码
                data.Add(new System.Collections.Generic.Dictionary<Field, FieldValue>() { { QuoteFields.latest, new FieldValue(0.0) }, { QuoteFields.transaction_volume, new FieldValue(0.0) } });
            }
            // -7 is used when row 0 will be collapsed: descending with the last row chosen, or
            // ascending with the first. Other cases use -27.
            this.GlobalTip.VerticalOffset = ((FullSpeedService.IndexSorting == Index_sorting.discending && index == data.Count) || (FullSpeedService.IndexSorting == Index_sorting.ascending && index == 1))
                ? -7 : -27;
            double BidValue = 0;
            double BetweenBid = 0;
            double AskValue = 0;
            string Bidtext = String.Empty;
            string Askstext = String.Empty;
            string Betweentext = String.Empty;
            // Descending uses sell labels and green brushes; ascending uses bid labels and red
            // brushes. For example, with ten rows, index 3 and descending order, row 0 reads
            // (4-10) with rows 4 to 10 summed. Row 1 then reads (3) and row 2 (1-2).
            if (FullSpeedService.IndexSorting == Index_sorting.discending)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (index - 1 == i)
                    {
                        BidValue = data[i][QuoteFields.latest].ValueAsDouble() * data[i][QuoteFields.transaction_volume].ValueAsDouble();
                        Askstext = i + 2 == data.Count ? $"{SellTextGet}({i + 2})" : $"{SellTextGet}({i + 2}-{data.Count})";
                        Betweentext = i == 1 ? SellTextGet + "(1)" : $"{SellTextGet}(1-{i})";
                        Bidtext = $"{SellTextGet}({i + 1})";
                    }
                    else if (index - 1 < i)
                    {
                        BetweenBid += data[i][QuoteFields.latest].ValueAsDouble() * data[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                    else
                    {
                        AskValue += data[i][QuoteFields.latest].ValueAsDouble() * data[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                }
                // index == data.Count is the last row and has nothing beyond it, so row 0 is
                // hidden then.
                if (index != data.Count)
                {
                    textBlocks[0, 0].Text = Theme.Languages.GetCurrentLanguageText(Askstext, false);
                    textBlocks[0, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BetweenBid);
                    textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                    (this.BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                    (this.BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
                textBlocks[1, 0].Text = Theme.Languages.GetCurrentLanguageText(Bidtext, false);
                textBlocks[1, 0].SetForegroundKey(BrushKeys.Green6);
                textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BidValue);
                textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);
                (this.BidAskStack.Children[1] as DockPanel).Visibility = Visibility.Visible;
                // index 1 has no earlier rows, so row 2 is collapsed.
                if (index != 1)
                {
                    textBlocks[2, 0].Text = Theme.Languages.GetCurrentLanguageText(Betweentext, false);
                    textBlocks[2, 0].SetForegroundKey(BrushKeys.Green5);
                    textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, AskValue);
                    textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                    (this.BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                    (this.BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
            }
            else
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (index - 1 == i)
                    {
                        BidValue = data[i][QuoteFields.latest].ValueAsDouble() * data[i][QuoteFields.transaction_volume].ValueAsDouble();
                        Askstext = i + 2 == data.Count ? $"{BidTextGet}({i + 2})" : $"{BidTextGet}({i + 2}-{data.Count})";
                        Betweentext = i == 1 ? BidTextGet + "(1)" : $"{BidTextGet}(1-{i})";
                        Bidtext = $"{BidTextGet}({i + 1})";
                    }
                    else if (index - 1 < i)
                    {
                        BetweenBid += data[i][QuoteFields.latest].ValueAsDouble() * data[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                    else
                    {
                        AskValue += data[i][QuoteFields.latest].ValueAsDouble() * data[i][QuoteFields.transaction_volume].ValueAsDouble();
                    }
                }

                // index 1 has no earlier rows, so row 0 is collapsed on the ascending side.
                if (index != 1)
                {
                    textBlocks[0, 0].Text = Theme.Languages.GetCurrentLanguageText(Betweentext, false);
                    textBlocks[0, 0].SetForegroundKey(BrushKeys.Red5);
                    textBlocks[0, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, AskValue);
                    textBlocks[0, 1].SetForegroundKey(BrushKeys.Gray7);
                    (this.BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                    (this.BidAskStack.Children[0] as DockPanel).Visibility = Visibility.Collapsed;
                textBlocks[1, 0].Text = Theme.Languages.GetCurrentLanguageText(Bidtext, false);
                textBlocks[1, 0].SetForegroundKey(BrushKeys.Red6);
                textBlocks[1, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BidValue, null);
                textBlocks[1, 1].SetForegroundKey(BrushKeys.Gray8);
  
                // Row 2 collapses when the last row is chosen.
                if (index != data.Count)
                {
                    textBlocks[2, 0].Text = Theme.Languages.GetCurrentLanguageText(Askstext, false);
                    textBlocks[2, 0].SetForegroundKey(BrushKeys.Red5);
                    textBlocks[2, 1].Text = FieldTextConverter.Convert(FieldDataType.Number, BetweenBid);
                    textBlocks[2, 1].SetForegroundKey(BrushKeys.Gray7);
                    (this.BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Visible;
                }
                else
                    (this.BidAskStack.Children[2] as DockPanel).Visibility = Visibility.Collapsed;
            }
        }
    }
}
