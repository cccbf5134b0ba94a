/*
 * Builds the BTSCard popups that list trade fills for a candle or a trend point and append buy,
 * sell, T-trade and holding-change statistics below them. CreateCandleCard and CreateTrendCard
 * turn TradePoint data into row objects for PointDatas, and pass BTSStatItem values through
 * CreateSummaryResults to fill SummaryResults. The card's own template draws those summaries.
 * AttachSummaryLayout therefore hooks LayoutUpdated and, once the generated row grids exist,
 * replaces each grid's children with a docked title, price and value layout and widens every row
 * to one common right edge. The layout hooks retry on each layout pass and detach themselves after
 * they succeed or when the card unloads.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Sdk.Trade
{
    /// <summary>
    /// Holds no static mutable fields. Per-card state lives in the closures that the layout and
    /// language handlers capture.
    /// </summary>
    public static class BTSCardCreater
    {
        /// <summary>
        /// Extra width kept past the right edge of the widest summary row when the card's MinWidth
        /// is raised.
        /// </summary>
        private const double SummaryCardRightPadding = 8d;
        /// <summary>
        /// Left gap before the value in the T statistics row. Other rows use SummaryColumnSpacing
        /// instead.
        /// </summary>
        private const double SummaryValueSpacing = 24d;
        private const double SummaryColumnSpacing = 8d;
        private const double SummarySeparatorBottomSpacing = 0d;
        /// <summary>
        /// Key stored in a row grid's Resources once BuildSummaryRowLayout has rebuilt that grid.
        /// Its presence makes later passes skip the rebuild and lets SetRowWidth size the rebuilt
        /// content.
        /// </summary>
        private const string SummaryDockLayoutTag = "BTS_SUMMARY_DOCK_LAYOUT";
        /// <summary>
        /// Notice placed under the separator of the T and holding-change rows. It goes through the
        /// same language conversion as other summary text.
        /// </summary>
        private const string EstimatedSummaryNotice = "以下统计数据仅供预估参考，实际数据请以交易窗口查询结果为准";

        /// <summary>
        /// points may be null. candleTime overrides the header time; otherwise the newest filled
        /// point's time is used. If no point has a positive m_lAmount, the card comes back with
        /// only its title and separators, with no type, rows or summaries.
        /// </summary>
        public static BTSCard CreateCandleCard(List<TradePoint> points, DateTime? candleTime = null, bool isIntradayPeriod = false)
        {
            BTSCard card = CreateBTSCard();
            // The title is the translated account label followed by the trade account code in
            // parentheses.
            card.Title = $"{Theme.Languages.GetCurrentLanguageText("资金账号", false, false)}({Theme.Languages.GetCurrentLanguageText(trader_instance.get_instance().account_trade_code, false, false)})";

            // Sorting by time, then contract, then deal number fixes the row order.
            // BuildCandleTradeRows keeps only the first occurrence of each snapshot key, so this
            // order also decides which duplicate survives.
            List<TradePoint> detailPoints = points?
                .Where(t => t != null && t.m_lAmount > 0)
                .OrderBy(t => t.time)
                .ThenBy(t => t.m_contractNumber)
                .ThenBy(t => t.m_dealNumber)
                .ToList();
            DateTime currentCandleTime;
            if (detailPoints != null && detailPoints.Any())
            {
                // After the sort, Last() is the newest filled point.
                currentCandleTime = candleTime ?? detailPoints.Last().time;
                card.DateTime = currentCandleTime;
            }
            else
            {
                return card;
            }

            card.BTSType = BTSType.Candle;
            // Market price precision. Every price and money string on the card uses this many
            // decimals; for example, 2 turns 10.5 into "10.50".
            uint decimalDigits = Helpers._Security.Market.Info.DecimalDigits;

            List<CandleTradeRow> tradeRows = BuildCandleTradeRows(detailPoints, isIntradayPeriod);
            // Buys get the Red6 brush and sells Green6. Row money is price times amount; for
            // example, 10.5 * 200 gives "2100.00" at two decimals.
            List<IBTSData> datas = tradeRows
                .Select(row => (IBTSData)new CandleTradeData()
                {
                    DateTime = row.TimeText,
                    Operation = Theme.Languages.GetCurrentLanguageText(row.IsBuy ? "买入" : "卖出", false, false),
                    Price = row.Price.ToString($"F{decimalDigits}"),
                    Count = $"{row.Amount}{Theme.Languages.GetCurrentLanguageText("股", false, false)}",
                    SummaryPrice = (row.Price * row.Amount).ToString($"F{decimalDigits}"),
                    ValueForeground = row.IsBuy ? Theme.Brushes[BrushKeys.Red6] as SolidColorBrush : Theme.Brushes[BrushKeys.Green6] as SolidColorBrush
                })
                .ToList();
            card.PointDatas = datas;
            // Statistics use the same deduplicated rows, so a fill shown once is also counted
            // once.
            card.SummaryResults = CreateSummaryResults(
                tradeRows.Select(row => new BTSStatItem(row.IsBuy, row.Price, row.Amount)),
                (int)decimalDigits);

            // Both calls only register handlers. The work runs after the card has been laid out in
            // a visual tree.
            AttachSummaryLayout(card);
            AttachCandleHeaderDateTime(card, currentCandleTime, isIntradayPeriod);
            return card;
        }

        /// <summary>
        /// Each point gives one row per detail with positive deal volume, or one row from its own
        /// fields when it has no such detail. A row whose snapshot key was already seen is dropped,
        /// so the same fill reported by two points appears once.
        /// </summary>
        private static List<CandleTradeRow> BuildCandleTradeRows(List<TradePoint> points, bool isIntradayPeriod)
        {
            HashSet<CandleSnapshotKey> seenSnapshots = new HashSet<CandleSnapshotKey>();
            List<CandleTradeRow> rows = new List<CandleTradeRow>();

            // HashSet.Add returns false for a key already present. The struct's default value
            // equality compares all seven fields.
            void AddRow(CandleSnapshotKey key, string timeText, bool isBuy, double price, double amount)
            {
                if (!seenSnapshots.Add(key))
                {
                    return;
                }

                rows.Add(new CandleTradeRow(timeText, isBuy, price, amount));
            }

            foreach (TradePoint point in points ?? new List<TradePoint>())
            {
                // Details with zero or negative deal volume are ignored, and a null details list
                // counts as empty.
                List<TradePointDetail> details = point.details?
                    .Where(detail => detail != null && detail.deal_volume > 0)
                    .ToList() ?? new List<TradePointDetail>();

                if (details.Count == 0)
                {
                    // The fallback key uses the point time to the second, treats m_lOperate 1 as
                    // buy, and leaves the status empty.
                    AddRow(
                        new CandleSnapshotKey(
                            point.time.ToString("yyyyMMddHHmmss"),
                            point.m_lOperate == 1 ? "买入" : "卖出",
                            point.m_dPrice,
                            point.m_lAmount,
                            point.m_dealNumber,
                            point.m_contractNumber,
                            string.Empty),
                        CandleHeaderDateTimeFormatter.Format(point.time, isIntradayPeriod),
                        point.m_lOperate == 1,
                        point.m_dPrice,
                        point.m_lAmount);
                    continue;
                }

                // Within one point, details are taken in order of time text and then deal number
                // before deduplication.
                foreach (TradePointDetail detail in
                         details
                             .OrderBy(detail => detail.Time)
                             .ThenBy(detail => detail.deal_number))
                {
                    // When a detail has no deal number, the point's m_dealNumber is used, but only
                    // if it is a single parseable number. The detail's time text is shown as
                    // given, while the fallback row formats its time through
                    // CandleHeaderDateTimeFormatter.
                    AddRow(
                        new CandleSnapshotKey(
                            detail.Time,
                            detail.buy_direction,
                            detail.deal_price,
                            detail.deal_volume,
                            detail.deal_number != 0 ? detail.deal_number.ToString() : NormalizeDealNumberForSnapshotKey(point.m_dealNumber),
                            detail.contract_number,
                            detail.Status),
                        detail.Time ?? string.Empty,
                        detail.buy_direction != null && detail.buy_direction.Contains("买"),
                        detail.deal_price,
                        detail.deal_volume);
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns the trimmed text only when it parses as a long. Blank text, text containing a
        /// comma, or non-numeric text gives an empty string; for example, " 12345 " gives "12345"
        /// and "12,13" gives "".
        /// </summary>
        private static string NormalizeDealNumberForSnapshotKey(string dealNumber)
        {
            long parsedDealNumber;
            return string.IsNullOrWhiteSpace(dealNumber)
                || dealNumber.IndexOf(',') >= 0
                || !long.TryParse(dealNumber.Trim(), out parsedDealNumber)
                    ? string.Empty
                    : dealNumber.Trim();
        }

        /// <summary>
        /// Applies to intraday periods only. Looks for a TextBlock whose text equals the
        /// non-intraday format of displayDateTime and replaces it with the intraday format. The
        /// search repeats on every layout pass until it succeeds, then both handlers detach;
        /// unloading also detaches them.
        /// </summary>
        private static void AttachCandleHeaderDateTime(BTSCard card, DateTime displayDateTime, bool isIntradayPeriod)
        {
            if (!isIntradayPeriod)
            {
                return;
            }

            string dateText = CandleHeaderDateTimeFormatter.Format(displayDateTime, false);
            string detailedText = CandleHeaderDateTimeFormatter.Format(displayDateTime, true);
            void UpdateHeaderText(object sender, EventArgs e)
            {
                // Returns early while the header has not been generated yet, so the handler stays
                // attached and tries again on the next layout pass.
                if (!TryUpdateCandleHeaderDateTime(card, dateText, detailedText))
                {
                    return;
                }

                card.LayoutUpdated -= UpdateHeaderText;
                card.Unloaded -= DetachHeaderTextUpdater;
            }

            void DetachHeaderTextUpdater(object sender, RoutedEventArgs e)
            {
                card.LayoutUpdated -= UpdateHeaderText;
                card.Unloaded -= DetachHeaderTextUpdater;
            }

            card.LayoutUpdated += UpdateHeaderText;
            card.Unloaded += DetachHeaderTextUpdater;
        }

        /// <summary>
        /// Searches the visual tree depth first and changes only the first TextBlock whose text
        /// matches exactly (ordinal comparison). Returning true stops the search at every level.
        /// </summary>
        private static bool TryUpdateCandleHeaderDateTime(DependencyObject parent, string dateText, string detailedText)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is TextBlock textBlock
                    && string.Equals(textBlock.Text, dateText, StringComparison.Ordinal))
                {
                    textBlock.Text = detailedText;
                    return true;
                }

                if (TryUpdateCandleHeaderDateTime(child, dateText, detailedText))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Drops items with a non-positive amount or price, then works out money, amount and
        /// volume-weighted average for each side. Rows are added in a fixed order: buy, sell, T
        /// statistics when both sides exist, then holding change when the formatter allows it. A
        /// null or empty source gives an empty list.
        /// </summary>
        private static IList<BTSSummaryData> CreateSummaryResults(IEnumerable<BTSStatItem> source, int decimalDigits)
        {
            List<BTSStatItem> allItems = source?
                .Where(t => t.Amount > 0 && t.Price > 0)
                .ToList() ?? new List<BTSStatItem>();
            List<BTSSummaryData> summaries = new List<BTSSummaryData>();
            List<BTSStatItem> buyItems = allItems.Where(t => t.IsBuy).ToList();
            List<BTSStatItem> sellItems = allItems.Where(t => !t.IsBuy).ToList();

            (double money, double amount, double average) buySummary = CreateSideSummary(buyItems);
            (double money, double amount, double average) sellSummary = CreateSideSummary(sellItems);

            // Example: buys of 100 at 10 and 200 at 11 give money 3200, amount 300 and average
            // 10.6667. Price then reads "10.67 * 300" and SummaryTitle reads "3200.00" at two
            // decimals.
            if (buySummary.amount > 0)
            {
                summaries.Add(new BTSSummaryData()
                {
                    OperationTitle = Theme.Languages.GetCurrentLanguageText("买入均价", false, false),
                    Price = FormatAverageSummary(buySummary.average, buySummary.amount, decimalDigits),
                    SummaryTitle = buySummary.money.ToString($"F{decimalDigits}"),
                    Count = 0,
                    ValueForeground = Application.Current.FindResource(BrushKeys.DataRise) as SolidColorBrush
                });
            }

            if (sellSummary.amount > 0)
            {
                summaries.Add(new BTSSummaryData()
                {
                    OperationTitle = Theme.Languages.GetCurrentLanguageText("卖出均价", false, false),
                    Price = FormatAverageSummary(sellSummary.average, sellSummary.amount, decimalDigits),
                    SummaryTitle = sellSummary.money.ToString($"F{decimalDigits}"),
                    Count = 0,
                    ValueForeground = Application.Current.FindResource(BrushKeys.DataFall) as SolidColorBrush
                });
            }

            // Example: buy average 10 over 300 and sell average 10.5 over 200 give tAmount 200,
            // priceDiff 0.5, percent 0.05 and profit 100. Price reads "+0.50 * 200" and
            // SummaryTitle reads "(+5.00%)+100.00".
            if (buySummary.amount > 0 && sellSummary.amount > 0)
            {
                double tAmount = Math.Min(buySummary.amount, sellSummary.amount);
                double priceDiff = sellSummary.average - buySummary.average;
                double percent = buySummary.average > 0 ? priceDiff / buySummary.average : 0;
                double tProfit = priceDiff * tAmount;
                summaries.Add(new BTSSummaryData()
                {
                    OperationTitle = Theme.Languages.GetCurrentLanguageText("做 T 统计", false, false),
                    Price = FormatTProfitLeft(priceDiff, tAmount, decimalDigits) ?? string.Empty,
                    SummaryTitle = FormatSignedPercentInParentheses(percent) + FormatSignedMoney(tProfit, decimalDigits),
                    Count = 0,
                    ValueForeground = GetProfitBrush(tProfit)
                });
            }

            // HoldingMarketValueFormulaFormatter decides whether the row is shown and supplies its
            // value and formula text. Here, "add" is picked only when more was bought than sold;
            // equal amounts count as "reduce".
            if (HoldingMarketValueFormulaFormatter.ShouldShow(buySummary.average, buySummary.amount, sellSummary.average, sellSummary.amount))
            {
                bool isAddPosition = buySummary.amount > sellSummary.amount;
                double holdingVariationMoney = HoldingMarketValueFormulaFormatter.Calculate(
                    buySummary.average,
                    buySummary.amount,
                    sellSummary.average,
                    sellSummary.amount);
                summaries.Add(new BTSSummaryData()
                {
                    OperationTitle = Theme.Languages.GetCurrentLanguageText("持仓变化", false, false),
                    Price = HoldingMarketValueFormulaFormatter.Format(
                        buySummary.average,
                        buySummary.amount,
                        sellSummary.average,
                        sellSummary.amount,
                        decimalDigits),
                    SummaryTitle = $"{Theme.Languages.GetCurrentLanguageText(isAddPosition ? "加仓" : "减仓", false, false)} {holdingVariationMoney.ToString($"F{decimalDigits}")}",
                    Count = 0,
                    ValueForeground = Application.Current.FindResource(
                        isAddPosition ? BrushKeys.DataRise : BrushKeys.DataFall) as SolidColorBrush
                });
            }

            return summaries;
        }

        /// <summary>
        /// Every card starts with its row separators switched on.
        /// </summary>
        private static BTSCard CreateBTSCard()
        {
            BTSCard card = new BTSCard();
            SetRowSeparatorVisible(card);
            return card;
        }

        /// <summary>
        /// Finds the property by name through reflection, including non-public ones. It sets
        /// Visible or true depending on the property type. If the property is missing, read-only,
        /// or of another type, the card is left unchanged.
        /// </summary>
        private static void SetRowSeparatorVisible(BTSCard card)
        {
            PropertyInfo rowSeparatorProperty = typeof(BTSCard).GetProperty(
                "RowSepratorVisible",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (rowSeparatorProperty == null || !rowSeparatorProperty.CanWrite)
            {
                return;
            }

            if (rowSeparatorProperty.PropertyType == typeof(Visibility))
            {
                rowSeparatorProperty.SetValue(card, Visibility.Visible);
            }
            else if (rowSeparatorProperty.PropertyType == typeof(bool))
            {
                rowSeparatorProperty.SetValue(card, true);
            }
        }

        /// <summary>
        /// On each layout pass, finds the template grid for every summary, rebuilds it once, and
        /// records the largest right edge any row needs; all rows are then stretched to that edge.
        /// The handler detaches only when every summary has a grid, every rebuild succeeded and
        /// every row got a positive width. A card with no summaries keeps the handler until it
        /// unloads.
        /// </summary>
        private static void AttachSummaryLayout(BTSCard card)
        {
            void UpdateSummary(object sender, EventArgs e)
            {
                IList<BTSSummaryData> summaries = card.SummaryResults;
                if (summaries == null || summaries.Count == 0)
                {
                    return;
                }

                bool isComplete = true;
                // Checked once per pass, because it decides which single row carries the
                // separator.
                bool hasTStatSummary = summaries.Any(IsTStatSummary);
                double summaryRight = 0d;
                List<Grid> summaryRows = new List<Grid>();
                foreach (BTSSummaryData summary in summaries)
                {
                    // A missing grid means the template has not produced that row yet, so the pass
                    // is marked incomplete and the rest are still processed.
                    Grid rowGrid = FindSummaryRowGrid(card, summary);
                    if (rowGrid == null)
                    {
                        isComplete = false;
                        continue;
                    }

                    if (!BuildSummaryRowLayout(card, rowGrid, summary, HasSummarySeparator(summary, hasTStatSummary)))
                    {
                        isComplete = false;
                        continue;
                    }

                    summaryRows.Add(rowGrid);
                    summaryRight = Math.Max(summaryRight, GetRequiredRowRight(card, rowGrid));
                }

                // Runs even when some rows are missing, so the rows already found are aligned now.
                // It returns false when no right edge was measured.
                bool rightAligned = AlignSummaryRowsWidth(card, summaryRows, summaryRight);

                if (isComplete && rightAligned)
                {
                    card.LayoutUpdated -= UpdateSummary;
                    card.Unloaded -= DetachSummaryUpdater;
                }
            }

            void DetachSummaryUpdater(object sender, RoutedEventArgs e)
            {
                card.LayoutUpdated -= UpdateSummary;
                card.Unloaded -= DetachSummaryUpdater;
            }

            card.Unloaded += DetachSummaryUpdater;
            card.LayoutUpdated += UpdateSummary;
        }

        /// <summary>
        /// MinWidth only grows. For example, a widest row ending at 212 raises a MinWidth of 180 to
        /// 220, and a later 150 leaves it at 220.
        /// </summary>
        private static bool AlignSummaryRowsWidth(BTSCard card, IReadOnlyCollection<Grid> summaryRows, double summaryRight)
        {
            if (summaryRight <= 0)
            {
                return false;
            }

            // Extend the card only until the widest statistics row fits without trimming its value text.
            card.MinWidth = Math.Max(
                card.MinWidth,
                summaryRight + SummaryCardRightPadding);

            bool allRowsAligned = true;
            foreach (Grid rowGrid in summaryRows)
            {
                // Every row is sized even after one fails, so a single row with no room does not
                // block the others.
                if (!SetRowWidth(card, rowGrid, summaryRight))
                {
                    allRowsAligned = false;
                }
            }

            return allRowsAligned;
        }

        /// <summary>
        /// Returns the right edge, in card coordinates, that the row needs. This is the larger of
        /// its current right edge and its left edge plus the natural width of its first child,
        /// measured with unlimited space.
        /// </summary>
        private static double GetRequiredRowRight(BTSCard card, Grid rowGrid)
        {
            double rowLeft = rowGrid.TranslatePoint(new Point(0, 0), card).X;
            double currentRight = rowGrid.TranslatePoint(new Point(rowGrid.ActualWidth, 0), card).X;
            FrameworkElement summaryContent = rowGrid.Children
                .OfType<FrameworkElement>()
                .FirstOrDefault();
            if (summaryContent == null)
            {
                return currentRight;
            }

            // Keep card width decisions independent from an earlier right-aligned width so the column
            // returns to its content-driven position when the longest value becomes shorter.
            double originalWidth = summaryContent.Width;
            summaryContent.Width = double.NaN;
            summaryContent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double requiredRight = rowLeft + summaryContent.DesiredSize.Width;
            // Restoring the width leaves the row unchanged by the measurement. SetRowWidth applies
            // the final width afterwards.
            summaryContent.Width = originalWidth;

            return Math.Max(currentRight, requiredRight);
        }

        /// <summary>
        /// commonRight is in card coordinates, so the width is that edge minus the row's own left
        /// edge; for example, 220 - 12 gives 208. Rebuilt rows also give their stack panel and
        /// docked data row the same width, so the value column ends at the shared edge.
        /// </summary>
        private static bool SetRowWidth(BTSCard card, Grid rowGrid, double commonRight)
        {
            double rowLeft = rowGrid.TranslatePoint(new Point(0, 0), card).X;
            double width = commonRight - rowLeft;
            if (width <= 0)
            {
                return false;
            }

            rowGrid.Width = width;
            rowGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (rowGrid.Resources.Contains(SummaryDockLayoutTag))
            {
                FrameworkElement summaryContent = rowGrid.Children
                    .OfType<FrameworkElement>()
                    .FirstOrDefault();
                if (summaryContent != null)
                {
                    summaryContent.Width = width;
                    summaryContent.HorizontalAlignment = HorizontalAlignment.Stretch;
                    (summaryContent as Panel)?.Children
                        .OfType<DockPanel>()
                        .ToList()
                        .ForEach(contentRow =>
                        {
                            contentRow.Width = width;
                            contentRow.HorizontalAlignment = HorizontalAlignment.Stretch;
                        });
                }
            }

            return true;
        }

        /// <summary>
        /// As the last child of a DockPanel with LastChildFill, the border takes the remaining
        /// width and the text sits at its right end. This right-aligns values across rows.
        /// </summary>
        private static Border CreateRightAlignedFill(TextBlock textBlock)
        {
            textBlock.HorizontalAlignment = HorizontalAlignment.Right;
            textBlock.TextAlignment = TextAlignment.Right;
            return new Border
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Child = textBlock
            };
        }

        /// <summary>
        /// Identifies the row by comparing its title with the current translation of the T
        /// statistics title, which is the same text CreateSummaryResults stored.
        /// </summary>
        private static bool IsTStatSummary(BTSSummaryData summary)
        {
            return summary.OperationTitle == Theme.Languages.GetCurrentLanguageText("做 T 统计", false, false);
        }

        /// <summary>
        /// The separator goes above the T row, or above the holding-change row when there is no T
        /// row. So at most one separator splits the side averages from the derived statistics.
        /// </summary>
        private static bool HasSummarySeparator(BTSSummaryData summary, bool hasTStatSummary)
        {
            return IsTStatSummary(summary)
                || (!hasTStatSummary && summary.OperationTitle == Theme.Languages.GetCurrentLanguageText("持仓变化", false, false));
        }

        /// <summary>
        /// Runs once per grid. It finds the TextBlocks the template made for title, price and value
        /// and copies their fonts and styles into new blocks. It then clears the grid and inserts a
        /// vertical stack of an optional separator, an optional notice and a docked data row.
        /// Without a title or value template, nothing changes and false is returned so the caller
        /// retries.
        /// </summary>
        private static bool BuildSummaryRowLayout(BTSCard card, Grid rowGrid, BTSSummaryData summary, bool showSeparator)
        {
            if (rowGrid.Resources.Contains(SummaryDockLayoutTag))
            {
                return true;
            }

            TextBlock titleTemplate = FindSummaryTextBlock(rowGrid, summary, nameof(BTSSummaryData.OperationTitle), summary.OperationTitle);
            TextBlock priceTemplate = FindSummaryTextBlock(rowGrid, summary, nameof(BTSSummaryData.Price), summary.Price);
            TextBlock valueTemplate = FindSummaryTextBlock(rowGrid, summary, nameof(BTSSummaryData.SummaryTitle), summary.SummaryTitle);
            if (titleTemplate == null || valueTemplate == null)
            {
                return false;
            }

            // The grid is marked before it is cleared, so later passes never search a grid whose
            // template blocks are gone.
            rowGrid.Resources[SummaryDockLayoutTag] = true;
            rowGrid.Children.Clear();
            rowGrid.ColumnDefinitions.Clear();
            rowGrid.RowDefinitions.Clear();

            StackPanel content = new StackPanel
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0)
            };

            if (showSeparator)
            {
                content.Children.Add(CreateSummarySeparator(card));
                // Only the T and holding-change rows get the estimate notice, and only when they
                // also get the separator. When a T row exists, the holding-change row gets
                // neither.
                if (IsEstimatedSummary(summary))
                {
                    content.Children.Add(CreateEstimatedSummaryNotice(card, titleTemplate));
                }
            }

            DockPanel dataRow = new DockPanel
            {
                LastChildFill = true,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // The title keeps the template's own foreground, while the price and value use the
            // summary's brush.
            TextBlock titleBlock = CreateSummaryTextBlock(card, titleTemplate, summary.OperationTitle, titleTemplate?.Foreground);
            DockPanel.SetDock(titleBlock, Dock.Left);
            dataRow.Children.Add(titleBlock);

            // An empty price is left out, so the value block follows the title directly.
            if (!string.IsNullOrEmpty(summary.Price))
            {
                TextBlock priceBlock = CreateSummaryTextBlock(card, priceTemplate, summary.Price, summary.ValueForeground);
                priceBlock.Margin = new Thickness(SummaryColumnSpacing, 0, 0, 0);
                DockPanel.SetDock(priceBlock, Dock.Left);
                dataRow.Children.Add(priceBlock);
            }

            // The value block is added last and becomes the fill child, which pushes it to the
            // right edge.
            TextBlock valueBlock = CreateSummaryTextBlock(card, valueTemplate, summary.SummaryTitle, summary.ValueForeground);
            valueBlock.Margin = new Thickness(IsTStatSummary(summary) ? SummaryValueSpacing : SummaryColumnSpacing, 0, 0, 0);
            dataRow.Children.Add(CreateRightAlignedFill(valueBlock));
            content.Children.Add(dataRow);

            rowGrid.Children.Add(content);

            return true;
        }

        /// <summary>
        /// Searches depth first for a TextBlock whose DataContext is the summary and whose Text
        /// binding path equals propertyName, or whose text equals fallbackText. The first match in
        /// visual order wins; null means none was found.
        /// </summary>
        private static TextBlock FindSummaryTextBlock(DependencyObject parent, BTSSummaryData target, string propertyName, string fallbackText)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is TextBlock textBlock && textBlock.DataContext == target)
                {
                    BindingExpression binding = textBlock.GetBindingExpression(TextBlock.TextProperty);
                    if (binding?.ParentBinding?.Path?.Path == propertyName || textBlock.Text == fallbackText)
                    {
                        return textBlock;
                    }
                }

                TextBlock result = FindSummaryTextBlock(child, target, propertyName, fallbackText);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Font settings come from the template, or from the card when there is no template. The
        /// foreground prefers the given brush. Properties set here are local values, so a template
        /// style applied afterwards cannot override them.
        /// </summary>
        private static TextBlock CreateSummaryTextBlock(BTSCard card, TextBlock template, string text, Brush foreground)
        {
            string sourceText = text ?? string.Empty;
            TextBlock textBlock = new TextBlock
            {
                Text = ConvertSummaryText(sourceText),
                FontFamily = template?.FontFamily ?? card.FontFamily,
                FontSize = template?.FontSize ?? card.FontSize,
                FontStretch = template?.FontStretch ?? card.FontStretch,
                FontStyle = template?.FontStyle ?? card.FontStyle,
                FontWeight = template?.FontWeight ?? card.FontWeight,
                Foreground = foreground ?? template?.Foreground ?? card.Foreground,
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.NoWrap
            };

            if (template?.Style != null)
            {
                textBlock.Style = template.Style;
            }

            AttachSummaryTextLanguageChange(textBlock, sourceText);
            return textBlock;
        }

        private static string ConvertSummaryText(string sourceText)
        {
            // A null source becomes an empty string before lookup.
            return Theme.Languages.GetCurrentLanguageText(sourceText ?? string.Empty, true, false);
        }

        /// <summary>
        /// Subscribes to the static LanguageChanged event only while the block is loaded, and
        /// always converts from the stored source text. Removing before adding stops a block that
        /// loads twice from being subscribed twice. Unloaded removes the handler so the static
        /// event holds no unloaded blocks.
        /// </summary>
        private static void AttachSummaryTextLanguageChange(TextBlock textBlock, string sourceText)
        {
            void UpdateLanguageText(string langId)
            {
                textBlock.Text = ConvertSummaryText(sourceText);
            }

            textBlock.Loaded += (sender, e) =>
            {
                Theme.Languages.LanguageChanged -= UpdateLanguageText;
                Theme.Languages.LanguageChanged += UpdateLanguageText;
                textBlock.Text = ConvertSummaryText(sourceText);
            };
            textBlock.Unloaded += (sender, e) =>
            {
                Theme.Languages.LanguageChanged -= UpdateLanguageText;
            };
        }

        /// <summary>
        /// The notice is 80 percent of the template font size but at least 9; for example, 12 gives
        /// 9.6 and 10 gives 9. It is normal weight, faded, and centred.
        /// </summary>
        private static TextBlock CreateEstimatedSummaryNotice(BTSCard card, TextBlock template)
        {
            TextBlock notice = CreateSummaryTextBlock(
                card,
                template,
                EstimatedSummaryNotice,
                Application.Current.FindResource(BrushKeys.C2) as Brush);
            notice.FontSize = Math.Max(9d, notice.FontSize * 0.8d);
            notice.FontWeight = FontWeights.Normal;
            notice.Margin = new Thickness(0, 3, 0, 3);
            notice.Opacity = 0.8d;
            notice.TextWrapping = TextWrapping.NoWrap;
            notice.HorizontalAlignment = HorizontalAlignment.Center;
            notice.TextAlignment = TextAlignment.Center;
            return notice;
        }

        /// <summary>
        /// Both derived statistics rows count as estimates, unlike the plain buy and sell averages.
        /// </summary>
        private static bool IsEstimatedSummary(BTSSummaryData summary)
        {
            return IsTStatSummary(summary)
                || summary.OperationTitle == Theme.Languages.GetCurrentLanguageText("持仓变化", false, false);
        }

        /// <summary>
        /// Uses the card's border brush when it has one. Otherwise it takes a dynamic Blue6
        /// resource reference, which follows later theme changes.
        /// </summary>
        private static Border CreateSummarySeparator(BTSCard card)
        {
            Border separator = new Border
            {
                Height = 1,
                Margin = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsHitTestVisible = false
            };

            if (card.BorderBrush != null)
            {
                separator.Background = card.BorderBrush;
            }
            else
            {
                separator.SetResourceReference(Border.BackgroundProperty, BrushKeys.Blue6);
            }

            return separator;
        }

        /// <summary>
        /// Searches the whole subtree and keeps the widest Grid whose DataContext is the summary,
        /// because nested grids inherit the same DataContext. On equal widths, the first grid found
        /// is kept.
        /// </summary>
        private static Grid FindSummaryRowGrid(DependencyObject parent, BTSSummaryData target)
        {
            Grid bestMatch = null;
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is Grid grid && grid.DataContext == target && (bestMatch == null || grid.ActualWidth > bestMatch.ActualWidth))
                {
                    bestMatch = grid;
                }

                Grid nestedGrid = FindSummaryRowGrid(child, target);
                if (nestedGrid != null && (bestMatch == null || nestedGrid.ActualWidth > bestMatch.ActualWidth))
                {
                    bestMatch = nestedGrid;
                }
            }

            return bestMatch;
        }

        /// <summary>
        /// Gives the volume-weighted average, money divided by amount. An empty list gives all
        /// zeros instead of dividing by zero.
        /// </summary>
        private static (double money, double amount, double average) CreateSideSummary(List<BTSStatItem> items)
        {
            double money = items.Sum(t => t.Money);
            double amount = items.Sum(t => t.Amount);
            return (money, amount, amount > 0 ? money / amount : 0);
        }

        /// <summary>
        /// The amount is cut to an int, so 10.6667 over 300 at two decimals reads "10.67 * 300".
        /// </summary>
        private static string FormatAverageSummary(double average, double amount, int decimalDigits)
        {
            return average.ToString($"F{decimalDigits}") + " * " + ((int)amount).ToString();
        }

        /// <summary>
        /// "+" is added only for non-negative values, since negatives already carry a minus; zero
        /// shows "+". P2 multiplies by 100 and uses the current culture's percent format.
        /// </summary>
        private static string FormatSignedPercent(double value)
        {
            return $"{(value >= 0 ? "+" : string.Empty)}{value:P2}";
        }

        private static string FormatSignedPercentInParentheses(double value)
        {
            return "(" + FormatSignedPercent(value) + ")";
        }

        /// <summary>
        /// For example, -12.5 at two decimals gives "-12.50", and 0 gives "+0.00".
        /// </summary>
        private static string FormatSignedMoney(double value, int decimalDigits)
        {
            return (value >= 0 ? "+" : string.Empty) + value.ToString($"F{decimalDigits}");
        }

        /// <summary>
        /// Shows the per-share price difference times the matched T amount, with the amount cut to
        /// an int.
        /// </summary>
        private static string FormatTProfitLeft(double priceDiff, double tAmount, int decimalDigits)
        {
            return FormatSignedMoney(priceDiff, decimalDigits) + " * " + ((int)tAmount).ToString();
        }

        /// <summary>
        /// Positive values use the rise brush, negative values the fall brush, and exactly zero
        /// Gray10.
        /// </summary>
        private static SolidColorBrush GetProfitBrush(double value)
        {
            if (value > 0)
            {
                return Application.Current.FindResource(BrushKeys.DataRise) as SolidColorBrush;
            }

            if (value < 0)
            {
                return Application.Current.FindResource(BrushKeys.DataFall) as SolidColorBrush;
            }

            return Application.Current.FindResource(BrushKeys.Gray10) as SolidColorBrush;
        }

        /// <summary>
        /// A null point gives an empty card with separators only. Statistics use every detail with
        /// positive deal volume and a buy or sell marker. The rows come from GetBTSDatas, which
        /// merges details first; security only fills the name column.
        /// </summary>
        public static BTSCard CreateTrendCard(TradePoint point, string security, bool isToday = true, bool useEntrustTimeTitle = false)
        {
            BTSCard card = CreateBTSCard();
            if (point == null)
            {
                return card;
            }

            card.Title = Theme.Languages.GetCurrentLanguageText(point.Title, false, false) ?? "";
            card.DateTime = point.time;
            card.BTSType = BTSType.Trend;
            uint decimalDigits = Helpers._Security.Market.Info.DecimalDigits;

            card.PointDatas = GetBTSDatas(point, security, isToday, useEntrustTimeTitle);
            card.SummaryResults = CreateSummaryResults(
                point.details
                    .Where(t => t.deal_volume > 0 && !string.IsNullOrWhiteSpace(t.buy_direction)
                        && (t.buy_direction.Contains("买") || t.buy_direction.Contains("卖")))
                    .Select(t => new BTSStatItem(
                        t.buy_direction != null && t.buy_direction.Contains("买"),
                        t.deal_price,
                        t.deal_volume)),
                (int)decimalDigits);
            AttachSummaryLayout(card);
            return card;
        }

        /// <summary>
        /// Merges details that share both contract number and deal number into one row. It sums
        /// entrust and deal volumes and takes the other fields from the earliest detail. Details
        /// with no contract number get a fresh Guid key, so each stays its own row. Merged rows are
        /// sorted by time and contract, and rows without a buy or sell marker are dropped.
        /// </summary>
        private static List<Weldalio.UI.Controls.IBTSData> GetBTSDatas(TradePoint point, string security, bool isToday = true, bool useEntrustTimeTitle = false)
        {
            uint decimalDigits = Helpers._Security.Market.Info.DecimalDigits;
            List<IBTSData> datas = new List<IBTSData>();

            foreach (TradePointDetail detail in point.details
                .GroupBy(detail => string.IsNullOrWhiteSpace(detail.contract_number)
                    ? (Guid.NewGuid().ToString(), 0L)
                    : (detail.contract_number, detail.deal_number))
                .Select(group =>
                {
                    var orderedDetails = group
                        .OrderBy(detail => detail.Time)
                        .ThenBy(detail => detail.deal_number)
                        .ToList();
                    // GroupBy never yields an empty group, so orderedDetails[0] always exists.
                    TradePointDetail firstDetail = orderedDetails[0];
                    return new TradePointDetail
                    {
                        Time = firstDetail.Time,
                        buy_direction = firstDetail.buy_direction,
                        price = firstDetail.price,
                        volume = orderedDetails.Sum(detail => detail.volume),
                        deal_price = firstDetail.deal_price,
                        deal_volume = orderedDetails.Sum(detail => detail.deal_volume),
                        deal_number = firstDetail.deal_number,
                        contract_number = firstDetail.contract_number,
                        Status = firstDetail.Status
                    };
                })
                .OrderBy(detail => detail.Time)
                .ThenBy(detail => detail.contract_number)
                .ToList()
                .Where(detail => !string.IsNullOrWhiteSpace(detail.buy_direction)
                    && (detail.buy_direction.Contains("买") || detail.buy_direction.Contains("卖"))))
            {
                IBTSData data;
                // Today's rows show entrust and deal values side by side, with "--" for zero. The
                // point's date in yyyyMMdd form is removed wherever it appears in the time text. A
                // null status falls back to the placeholder status text.
                if (isToday)
                {
                    data = new TrendTodayTradeData()
                    {
                        Time = detail.Time.Replace(point.time.ToString("yyyyMMdd"), ""),
                        SecurityName = security,
                        EntrustPrice = detail.price == 0 ? "--" : detail.price.ToString($"F{decimalDigits.ToString()}"),
                        DealPrice = detail.deal_price == 0 ? "--" : detail.deal_price.ToString($"F{decimalDigits.ToString()}"),
                        EntrustCount = detail.volume == 0 ? "--" : detail.volume.ToString(),
                        DealCount = detail.deal_volume == 0 ? "--" : detail.deal_volume.ToString(),
                        Status = detail.buy_direction.Contains("买")
                            ? Theme.Languages.GetCurrentLanguageText("买入", false, false)
                            : Theme.Languages.GetCurrentLanguageText("卖出", false, false),
                        Result = Theme.Languages.GetCurrentLanguageText(detail.Status ?? "状态", false, false) ?? "",
                        ValueForeground = Application.Current.FindResource(detail.buy_direction.Contains("买")
                            ? BrushKeys.DataRise
                            : BrushKeys.DataFall) as SolidColorBrush
                    };
                }
                else
                {
                    // Both history types are filled the same way; useEntrustTimeTitle only chooses
                    // which type the row is.
                    data = useEntrustTimeTitle
                        ? CreateHistoryData<TrendCurrentHistoryTradeData>(point, detail, security, decimalDigits)
                        : CreateHistoryData<TrendHistoryTradeData>(point, detail, security, decimalDigits);
                }

                datas.Add(data);
            }

            return datas;
        }

        /// <summary>
        /// Fills the fields shared by the history row types. History rows show only deal price and
        /// deal volume, with "--" for zero, and not the entrust values.
        /// </summary>
        private static T CreateHistoryData<T>(TradePoint point, TradePointDetail detail, string security, uint decimalDigits)
            where T : TrendHistoryTradeDataBase, new()
        {
            // The brush is init-only (IBTSData), so it is given in the initializer.
            T data = new T
            {
                ValueForeground = Application.Current.FindResource(detail.buy_direction.Contains("买")
                    ? BrushKeys.DataRise
                    : BrushKeys.DataFall) as SolidColorBrush
            };
            data.Time = detail.Time.Replace(point.time.ToString("yyyyMMdd"), "");
            data.SecurityName = security;
            data.Price = detail.deal_price == 0 ? "--" : detail.deal_price.ToString($"F{decimalDigits}");
            data.Count = detail.deal_volume == 0 ? "--" : detail.deal_volume.ToString();
            data.Status = detail.buy_direction.Contains("买")
                ? Theme.Languages.GetCurrentLanguageText("买入", false, false)
                : Theme.Languages.GetCurrentLanguageText("卖出", false, false);
            data.Result = Theme.Languages.GetCurrentLanguageText(detail.Status ?? "状态", false, false) ?? "";
            return data;
        }

        /// <summary>
        /// The value identity of one fill, used for deduplication. Null strings become empty, so
        /// null and empty fields compare equal. Equality is the default struct comparison of all
        /// fields, including the double price and volume.
        /// </summary>
        private readonly struct CandleSnapshotKey
        {
            public CandleSnapshotKey(string time, string direction, double price, double volume, string dealNumber, string contract, string status)
            {
                Time = time ?? string.Empty;
                Direction = direction ?? string.Empty;
                Price = price;
                Volume = volume;
                DealNumber = dealNumber ?? string.Empty;
                Contract = contract ?? string.Empty;
                Status = status ?? string.Empty;
            }

            public string Time { get; }

            public string Direction { get; }

            public double Price { get; }

            public double Volume { get; }

            public string DealNumber { get; }

            public string Contract { get; }

            public string Status { get; }
        }

        /// <summary>
        /// Display-ready values for one candle row, shared by the row list and the statistics.
        /// </summary>
        private sealed class CandleTradeRow
        {
            public CandleTradeRow(string timeText, bool isBuy, double price, double amount)
            {
                TimeText = timeText;
                IsBuy = isBuy;
                Price = price;
                Amount = amount;
            }

            public string TimeText { get; }

            public bool IsBuy { get; }

            public double Price { get; }

            public double Amount { get; }
        }

        /// <summary>
        /// One priced quantity for one side. Money is price times amount; for example, 10 and 300
        /// give 3000.
        /// </summary>
        private readonly struct BTSStatItem
        {
            public BTSStatItem(bool isBuy, double price, double amount)
            {
                IsBuy = isBuy;
                Price = price;
                Amount = amount;
            }

            public bool IsBuy { get; }

            public double Price { get; }

            public double Amount { get; }

            public double Money => Price * Amount;
        }
    }
}
