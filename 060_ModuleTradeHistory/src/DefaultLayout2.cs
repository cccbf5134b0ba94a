/*
 * Adds a mode that reads one day's trades from SuperTradeCache. Setting CurTime to a new date
 * clears the list, drops the old cache subscription and reads that day's previous close. It then
 * fetches the day's trades on a background task and subscribes to cache pushes. Setting a time on
 * the same date only selects the matching row. This part also holds the mini-app flag and the
 * operation panel's visibility.
 */
using Weldalio.Util;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;
using Weldalio.Common;
using TradeHistoryReplyData = Weldalio.Sdk.Quotes.TradeHistoryReplyData;

namespace Module.TradeHistory
{
    public partial class DefaultLayout : IMiniAppConfig
    {
        /// <summary>
        /// The default value (year 1) means no date has been chosen; the code checks Year against
        /// 1970 to tell.
        /// </summary>
        DateTime _CurTime = new DateTime();
        private bool _is_mini_app = false;
        public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        public event Weldalio.Sdk.Controls.MiniAppDelegate MiniAppEvent;
        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            set
            {
                // Dates are compared as yyyyMMdd text, so 09:31 and 14:00 on the same day take the
                // select-only branch. A date before 1970 is stored but loads nothing.
                if (value.ToString("yyyyMMdd") != CurTime.ToString("yyyyMMdd"))
                {
                    _CurTime = value;
                    if (_CurTime.Year < 1970)
                    {
                        return;
                    }
                    ClearBigList();
                    if (SubScribeId > 0)
                    {
                        SuperTradeCache.instance.CancelSubscribe(SubScribeId);
                        SubScribeId = -1;
                    }
                    _CurTime = value;

                    double pre_close_new = SuperTradeCache.instance.GetData(_security, value.ToString("yyyyMMdd"), QuoteField.prev_close);
                    if (!double.IsNaN(pre_close_new))
                    {
                        pre_close = pre_close_new;
                    }
                    CancelReplyUIOperation();
                    // The reply arrives through OnCacheRequestReplyData; the push subscription
                    // below is set up without waiting for it.
                    Task.Factory.StartNew(() =>
                    {
                        SuperTradeCache.instance.RequestDetailTrade(_security, Weldalio.Core.Protocols.WeldalioHelper.ConverListFiled(TradeFields), _CurTime.ToString("yyyyMMdd"), (code, date, data) => OnCacheRequestReplyData(code, date, new TradeHistoryReplyData(data)));
                    });

                    SubScribeId = SuperTradeCache.instance.SubScribeDetailTrade(_security, Weldalio.Core.Protocols.WeldalioHelper.ConverListFiled(TradeFields), (code, data) => OnCachePushData(code, new TransactionHistoryPushData(data)));
                }
                else
                {
                    // With an empty list, a same-day time is not stored at all.
                    if (GetBigDataListCount() <= 0)
                    {
                        return;
                    }
                    _CurTime = value;
                    UnNotifyCurTime = true;
                    SelectedCurTime();
                    UnNotifyCurTime = false;
                }
            }
        }
        private void OnCacheRequestReplyData(Security code, string date, TradeHistoryReplyData data)
        {
            // Replies may arrive for a security that has since been replaced. Such a reply leaves
            // the list alone, and the UI step checks the security again on the dispatcher before
            // showing anything.
            if (!code.Equals(security)) return;
            // The day's reply replaces the whole list. Because it is handled as an initial load,
            // an extra first record can serve as the trade-count baseline.
            ClearBigList();
            DoHistoryData(data, KeyAction.None);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (code.Equals(security))
                {
                    UnNotifyCurTime = true;
                    DoReplyDataUI(KeyAction.None);
                    SelectedCurTime();
                    UnNotifyCurTime = false;
                    CompleteReplyUIOperation();
                }
            }));
        }
        /// <summary>
        /// Pushes for another security or another date are ignored. A stored push does not redraw
        /// the grid; it appears at the next window move.
        /// </summary>
        private void OnCachePushData(Security code, TransactionHistoryPushData data)
        {
            if (code.Equals(security))
            {
                var reply_data = data as TransactionHistoryPushData;
                if (reply_data.data.Count <= 0)
                {
                    return;
                }
                if (reply_data.data[0].Item1.ToString("yyyyMMdd") != CurTime.ToString("yyyyMMdd"))
                {
                    return;
                }
                UnNotifyCurTime = true;
                SaveaDataToDir(reply_data.data[0], KeyAction.Subscribe);
                UnNotifyCurTime = false;
            }
        }

        public bool IsMiniApp
        {
            get { return _is_mini_app; }
            set { _is_mini_app = value; }
        }

        bool _isOperation = false;
        public bool IsOperation
        {
            get
            {
                return _isOperation;
            }
            set
            {
                _isOperation = value;
                set_operation(false);
            }
        }

        /// <summary>
        /// Shown only when OperationWeb reports true, IsOperation is set, the level-2 flag is off
        /// and the argument is true. The IsOperation setter always passes false, so the panel stays
        /// collapsed until the next security change.
        /// </summary>
        private void set_operation(bool is_hs_a)
        {
            operation.Visibility = Singleton<OperationWeb>.getInstance().Status && _isOperation && !(is_level2 == true) && is_hs_a ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
