/*
 * Applies a new security list to the table. It first notifies the table, then on the UI thread
 * sets the vertical scrollbar and layout from the list length compared with the count in Args2. It
 * also records the visible row count and starts the scheduled timer when the list is empty.
 * Dispatcher.Invoke is synchronous, so the handler returns only after the UI work is done.
 */
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table;

internal class SecurityChangeStrategy : IWeldalioTableEventStrategy
{
    public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
    {
        // A non-list Args1 is ignored but still reported as handled.
        if (args.Args1 is not List<Security> securities) return true;
        weldalioTable.InvokeSecuritiesChanged(securities, (int)args.Args2);
        Application.Current.Dispatcher.Invoke(() =>
        {
            // With Args2 = 20, a list of 20 or more collapses the scrollbar and recalculates the
            // layout; a list of 15 makes the scrollbar visible.
            if (securities.Count >= (int)args.Args2)
            {
                if (weldalioTable.VScrollBar.Visibility != Visibility.Collapsed)
                {
                    weldalioTable.VScrollBar.Visibility = Visibility.Collapsed;
                    weldalioTable.UpdateLayout();
                }
                var tableargs = new TableBaseArgs() { SortOrder = weldalioTable.Bussiness.SortOrder, SortField = weldalioTable.Bussiness.SortField, RowBeginIndex = weldalioTable.RowBeginIndex };

                weldalioTable.RecalculateLayout(tableargs);

            }
            else if (weldalioTable.VScrollBar.Visibility != Visibility.Visible)
            {
                weldalioTable.VScrollBar.Visibility = Visibility.Visible;
            }

            weldalioTable.SetScrollbarMaxMin(weldalioTable.VScrollBar, weldalioTable.GetMaxRowBeginIndex(), 0, securities.Count);

            //设置上下按键类型为page类型
            weldalioTable.VScrollBar.LargeChange = weldalioTable.GetPageScrollStep(weldalioTable.TableView.CompleteRowCount);

            if (weldalioTable.Bussiness != null)
            {
                weldalioTable.Bussiness.VisibleRowCount = securities.Count;
            }

            if (securities.Count == 0)
            {
                weldalioTable.ScheduledTimer.Start();
            }
        });
        return true;
    }
}
