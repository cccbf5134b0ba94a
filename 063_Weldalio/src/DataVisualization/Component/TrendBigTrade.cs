using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Weldalio.DataVisualization.Component
{
    public class TrendBigTrade : IChartFunction
    {
        public ComponentType componentType => ComponentType.TrendBigTrade;
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
              EventType.SecurityChanged
            , EventType.ContainerChanged
            , EventType.VisibleChanged
            , EventType.SizeChanged
            , EventType.DarkThemeChanged
            , EventType.None
            , EventType.IsVisibleChanged
            , EventType.ThemeAnimationFinished
            ,EventType.AuctionSettingChanged
            ,EventType.MouseWheel
        };

        private bool IsInit = false;
        private Security _security;
        public event ChartNotifyHostEventHandler NotifyHostEvent = null;
        TrendBigTradeAnimationManger trendBigTradeAnimationManger;
        public IOuterDataProvider DataProvider { get; set; }

        // 是否第一次请求成功
        bool IsFirstRequestFinish = false;
        private int limit = -1;
        private double ltsz = -1;

        // 订阅的到的数据 key: datetime  value:传递大单  
        bool is_level2;
        SortedSet<string> set_already_receive_data;
        Dictionary<DateTime, List<double>> last_cache_data;
        private DataPushJob sh_push_jobs;

        public TrendBigTrade()
        {
            ConsoleCommands.ShowBigTradeCommand.command_binding.Executed += Command_binding_Executed;
            isShow = personal_center.instance.GetValue(@"function_set/information/show_trend_bigtrade_push") == "true";
        }

        public async Task OpenAsync(Security security)
        {
            if (!IsShowBigTrade(security))
            {
                Close();
                return;
            }
            IsFirstRequestFinish = false;
            var task1 = GetLTSZAsync();
            await task1;
            // 防止快速切换
            if (security != _security)
            {
                return;
            }
            var task2 = RequestDataAsync(true, security);
            await task2;
            IsFirstRequestFinish = true;
        }

        public void Close()
        {
            ClearPushJob(true);
            if (last_cache_data != null)
            {
                last_cache_data.Clear();
            }

            if (this.Containers != null)
            {
                ClearElementByFunc();
            }
            DicEllipseToMoney?.Clear();
        }

        private bool IsShowBigTrade(Security security)
        {
            if (!BigTradeWaring_instance.instance.IsOpenUnusualBigTrade)
            {
                return false;
            }
            else
            {
                if (!BigTradeWaring_instance.instance.IsWebOpenUnusualBigTrade)
                {
                    if (!is_level2)
                    {
                        return false;
                    }
                }
            }
            if (!security.Market.IsOneOfShanghaiShenzhenStockA())
            {
                return false;
            }
            return true;
        }

        public List<Weldalio.Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            var dicques = new List<QuoteField>();
            return dicques;
        }

        // 注册使用了的组件能力
        public void RegistComponent()
        {
        }

        void IChartFunction.RemoveComponent()
        {
            ConsoleCommands.ShowBigTradeCommand.command_binding.Executed -= Command_binding_Executed;
        }

        public bool IsNeedReverseNotify { get; set; }
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IGetContainer Containers { get; set; }
        void IChartFunction.OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (!isShow)
            {
                return;
            }
            if (DataProvider.trendDataCollection.IsMultiStatus())
            {
                ClearAnimation();
                ClearElementByFunc();

                return;
            }
            if (type == EventType.SecurityChanged)
            {
                ClearAnimation();
                ClearElementByFunc();

                Security sec = (e as SecurityChangedArgs).NewSecurity;
                if (Security.IsNullOrBad(sec))
                {
                    return;
                }
                _security = sec;
                ltsz = -1;
            }
            else if (type == EventType.ContainerChanged)
            {
                IsFirstRequestFinish = false;
                ClearAnimation();
                ClearElementByFunc();
                ltsz = -1;

                //精确复权的分时，窗口resize不会重新计算当前展示的滑动条起始，但是这里container会回调，需要把大单的气泡数据重新绘制
                if (!IsInit)
                {
                    InitTrendTrade();
                }
                OpenAsync(_security);
            }
            else if (type == EventType.VisibleChanged)
            {
                IsFirstRequestFinish = false;
                ClearAnimation();
                ClearElementByFunc();
                ltsz = -1;

                ClearPushJob();
            }
            else if (type == EventType.AuctionSettingChanged || type == EventType.None || type == EventType.SizeChanged || type == EventType.DarkThemeChanged || type == EventType.ThemeAnimationFinished)
            {

                if (IsFirstRequestFinish)
                {
                    if (e == null)
                    {
                        AnimationViewReSize();
                        return;
                    }
                    else
                    {
                        if (type == EventType.AuctionSettingChanged)
                        {
                            //此处SetByUser判断是因为竞价结束后，系统会强制更新竞价的显示，此时同样会引起AuctionSetArgs的触发，但是SetByUser字段是false
                            //而TrendKChartFun中都是和用户的交互有关，此处应当规避掉此情况
                            var para = e as AuctionSetArgs;
                            if (!para.SetByUser)
                            {
                                return;
                            }
                        }
                        AnimationViewReSize();
                    }

                }
            }

            else if (type == EventType.IsVisibleChanged)
            {
                if (IsFirstRequestFinish)
                {
                    ClearAnimation();
                    ClearElementByFunc();

                    var isvisi = e as IsVisibleChangedArgs;
                    HandleVisbleChange(isvisi.IsVisible);
                }
            }
            else if (type == EventType.MouseWheel)
            {
                trendBigTradeAnimationManger?.OnMouseWheel(e as MouseWheelEventArgs);
            }
        }

        #region  变量
        private Security last_security;
        bool isShow;
        #endregion

        #region 数据 api

        // 初始化资源 并且订阅消息
        private void InitTrendTrade()
        {
            if (this.Containers == null)
            {
                return;
            }

            IsInit = true;
            set_already_receive_data = new SortedSet<string>();
            last_cache_data = new Dictionary<DateTime, List<double>>();
            DicEllipseToMoney = new List<EllipseInfo>();
            is_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS();
            trendBigTradeAnimationManger = new TrendBigTradeAnimationManger(Containers);
        }
        private void HandleVisbleChange(bool IsVisible)
        {
            if (IsVisible)
            {
                if (IsInit)
                {
                    OpenAsync(_security);
                }
            }
            else
            {
                Close();
            }
        }
        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                if (e.Parameter is Security)
                {
                    Security sec = e.Parameter as Security;
                    if (!Security.IsNullOrBad(sec))
                    {
                        _security = sec;
                    }
                }
            }
            isShow = personal_center.instance.GetValue(@"function_set/information/show_trend_bigtrade_push") == "true";
            if (!IsInit)
            {
                InitTrendTrade();
            }
            if (isShow)
            {
                OpenAsync(_security);
            }
            else
            {
                Close();
            }
        }
        #endregion

        #region 订阅开始关闭
        public async Task RequestDataAsync(bool need_re_subcribe, Security security)
        {
            if (security != _security)
            {
                return;
            }
            WriteLog("RequestDataAsync begin " + security.Code);
            if (last_cache_data != null)
            {
                last_cache_data.Clear();
            }
            ClearAnimation();
            ClearElementByFunc();

            // 防止快速切换
            if (security != _security)
            {
                return;
            }

            SuperCashReplyData data_reply = new SuperCashReplyData(await NewProtocol.DataCenter.RequestSuperCashV3(security.Market, new List<Code> { security.Code }, 1000000, "", null));
            var dic = market_cash_reply(data_reply.Dic_Code_To_List_Data);
            // 防止快速切换
            if (security != _security)
            {
                return;
            }
            if (need_re_subcribe)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    last_cache_data = new Dictionary<DateTime, List<double>>(dic);
                    WriteLog("订阅 SubscribeBigTradeV3  ");
                    // 防止快速切换
                    if (security != _security)
                    {
                        return;
                    }
                    ClearPushJob(false);
                    sh_push_jobs = NewProtocol.DataCenter.SubscribeBigTradeV3(security.Market, new List<Code>() { security.Code }, "change", 1000000);
                    sh_push_jobs.Pushed += new PushedEventHandler<DataResponse>(DoSubScribeReplyBigTrade);
                    WriteLog("订阅 += DoSubScribeReplyBigTrade     Invoke  end");
                }));
            }
            WriteLog("RequestDataAsync end");
        }

        /// <summary>  大宗交易订阅回调
        /// </summary>
        public void DoSubScribeReplyBigTrade(DataPushJob push_job, DataResponse rsp_v2)
        {
            WriteLog("收到推送 begin");
            SuperCashReplyData data_reply = new SuperCashReplyData(rsp_v2 as DataResponseV3);

            if (data_reply == null || data_reply.Dic_Code_To_List_Data == null || data_reply.Dic_Code_To_List_Data.Count == 0)
            {
                return;
            }
            bool exist_data = false;
            foreach (var one_data in data_reply.Dic_Code_To_List_Data)
            {
                if (one_data.Key != _security.Code.ToString())
                {
                    WriteLog("收到推送 not cur_Sec_data");
                    continue;
                }
                exist_data = true;
                WriteLog("收到推送 exist_data");
            }
            if (!exist_data)
            {
                return;
            }
            if (limit == -1)
            {
                if (!GetLimitCount())
                {
                    WriteLog("GetLimit Fiiled 1 ");
                    return;
                }
            }

            int threshold = limit * 10000;
            Dictionary<DateTime, List<double>> dic_time_to_list_money = new Dictionary<DateTime, List<double>>();
            foreach (var one_data in data_reply.Dic_Code_To_List_Data)
            {
                if (one_data.Value.Count > 0)
                {
                    try
                    {
                        if (one_data.Key != _security.Code.ToString())
                        {
                            continue;
                        }

                        last_security = _security;
                        foreach (var one in one_data.Value)
                        {
                            var time = one[QuoteFields.date_time.FieldID];
                            var volclass = one[QuoteFields.volclass.FieldID];
                            var amount = one[QuoteFields.transaction_amount.FieldID];

                            var buy_in = one[QuoteFields.buy_in.FieldID];
                            var buy_out = one[QuoteFields.buy_out.FieldID];

                            if (set_already_receive_data.Contains(buy_in + buy_out))
                            {
                                WriteLog("DoSubScribeReplyBigTrade 推送重复了  " + amount + "  " + buy_in + "  " + buy_out);
                                continue;
                            }
                            set_already_receive_data.Add(buy_in + buy_out);

                            // 如果低于限制值
                            double cur_money = Convert.ToDouble(amount);
                            int direction = Convert.ToInt32(volclass);

                            // 除外数据类型
                            if (direction != 1 && direction != -1)
                            {
                                continue;
                            }
                            // 如果小于阈值就continue
                            if (cur_money < threshold)
                            {
                                continue;
                            }
                            cur_money = cur_money / 10000;
                            if (direction < 0)
                            {
                                cur_money = -cur_money;
                            }
                            var date = converter.to_datetime(Convert.ToInt64(time));

                            WriteLog("收到推送 SaveDataToDic" + cur_money + "  " + date.ToString("HH:mm:ss"));
                            SaveDataToDic(date, cur_money, ref dic_time_to_list_money);
                        }
                    }

                    catch (Exception e)
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                           new WidgetStatisticInfo
                           {
                               WidgetName = "TrendBigTrade",
                               Business = "DoSubScribeReplyBigTrade"
                           }, e);
                    }
                }
            }
            WriteLog("收到推送 AddOneEllipse  dic_time_to_list_money个数" + dic_time_to_list_money.Count);

            //按顺序一次执行加大量时间
            if (dic_time_to_list_money.Count > 0)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {
                    foreach (var one in dic_time_to_list_money)
                    {
                        WriteLog("收到推送 AddOneEllipse  " + one.Value);
                        var time = one.Key;
                        var list = new List<double>(one.Value);
                        AddOneEllipse(time, list, true, last_security);

                        List<double> list_cache;
                        if (last_cache_data.TryGetValue(time, out list_cache))
                        {
                            list_cache.AddRange(list);
                            last_cache_data[time] = list_cache;
                        }
                        else
                        {
                            last_cache_data[time] = list;
                        }
                    }

                }));
            }
        }

        protected virtual void SaveDataToDic(DateTime time, double d_money, ref Dictionary<DateTime, List<double>> dic_time_to_list_money)
        {
            var time_i = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
            if (time.Hour == 9 && time.Minute < 30)
            {
                time_i = new DateTime(time.Year, time.Month, time.Day, 9, 30, 0);
            }
            if (time.Hour == 13 && time.Minute == 0)
            {
                time_i = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute + 1, 0);
            }
            List<double> list_money;
            if (dic_time_to_list_money.TryGetValue(time_i, out list_money))
            {
                list_money.Add(d_money);
                dic_time_to_list_money[time_i] = list_money;
            }
            else
            {
                dic_time_to_list_money[time_i] = new List<double> { d_money };
            }
        }

        // 上次请求完成以后，再次点击切换证券 确保拿到的是最新证券
        private void ApplyOldData(Dictionary<DateTime, List<double>> last_cache_data)
        {
            WriteLog("ApplyOldData begin");
            try
            {
                if (last_cache_data.Count == 0)
                {
                    return;
                }
                foreach (var one in last_cache_data)
                {
                    var time = one.Key;
                    AddOneEllipse(time, one.Value, false, last_security);
                }
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                     new WidgetStatisticInfo
                     {
                         WidgetName = "TrendBigTrade",
                         Business = "ApplyOldData"
                     }, e);
            }

            WriteLog("ApplyOldData end");
        }
        #endregion

        #region 请求数据
        private async Task GetLTSZAsync()
        {
            HashSet<QuoteField> all_fields = new HashSet<QuoteField> { QuoteFields.full_code, QuoteFields.LTSZ };
            var dataV3_subPush = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { _security }, all_fields), all_fields);
            foreach (var one_price in dataV3_subPush.Data)
            {
                var sec = one_price.Key;
                dataV3_subPush.Data[sec].TryGetValue(QuoteFields.LTSZ, out var tempValue);
                double temp_ltsz = (double)tempValue;
                if (!double.IsNaN(temp_ltsz))
                {
                    ltsz = temp_ltsz;
                }
            }
        }
        private bool GetLimitCount()
        {
            if (ltsz > 0)
            {
                double temp = ltsz;
                if (temp < 30d * 100000000)
                {
                    limit = 150;
                }
                else if (temp < 60d * 100000000)
                {
                    limit = 400;
                }
                else if (temp < 100d * 100000000)
                {
                    limit = 500;
                }
                else if (temp < 500d * 100000000)
                {
                    limit = 700;
                }
                else
                {
                    limit = 1000;
                }
            }
            else
            {
                WriteLog("GetLimit Fiiled 3 ");
                return false;
            }
            return true;
        }

        Dictionary<DateTime, List<double>> market_cash_reply(Dictionary<string, List<Dictionary<uint, string>>> ListData)
        {
            set_already_receive_data.Clear();
            Dictionary<DateTime, List<double>> dic_time_to_list_money = new Dictionary<DateTime, List<double>>();
            WriteLog("market_cash_reply begin " + _security.Code);
            try
            {
                if (!GetLimitCount())
                {
                    WriteLog("GetLimit Fiiled 4 ");
                    return dic_time_to_list_money;
                }
                if (ListData.Count == 0)
                {
                    return dic_time_to_list_money;
                }
                int threshold = limit * 10000;
                foreach (var one_data in ListData)
                {
                    if (one_data.Key != _security.Code.ToString())
                    {
                        continue;
                    }
                    last_security = _security;
                    foreach (var one in one_data.Value)
                    {
                        if (one.Count < 4)
                        {
                            continue;
                        }
                        var time = one[QuoteFields.date_time.FieldID];
                        var volclass = one[QuoteFields.volclass.FieldID];
                        var amount = one[QuoteFields.transaction_amount.FieldID];
                        var buy_in = one[QuoteFields.buy_in.FieldID];
                        var buy_out = one[QuoteFields.buy_out.FieldID];

                        if (set_already_receive_data.Contains(buy_in + buy_out))
                        {
                            WriteLog("market_cash_reply 重复了  " + amount + "  " + buy_in + "  " + buy_out);
                            continue;
                        }
                        set_already_receive_data.Add(buy_in + buy_out);

                        // 如果低于限制值
                        double cur_money = Convert.ToDouble(amount);
                        if (cur_money < threshold)
                        {
                            continue;
                        }
                        cur_money = cur_money / 10000;
                        int direction = Convert.ToInt32(volclass);

                        // 除外数据类型
                        if (direction != 1 && direction != -1)
                        {
                            continue;
                        }

                        if (direction < 0)
                        {
                            cur_money = -cur_money;
                        }
                        var date = converter.to_datetime(Convert.ToInt64(time));
                        SaveDataToDic(date, cur_money, ref dic_time_to_list_money);
                    }
                }
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    ClearAnimation();
                    ClearElementByFunc();

                    if (last_security != _security)
                    {
                        return;
                    }

                    if (Containers.GetFloatElementMask() == null)
                    {
                        return;
                    }
                    // 判断是否隐藏了
                    if (!Containers.GetFloatElementMask().AsCanvas().IsVisible)
                    {
                        return;
                    }
                    last_cache_data = new Dictionary<DateTime, List<double>>(dic_time_to_list_money);

                    //按顺序一次执行加大量时间
                    foreach (var one in dic_time_to_list_money)
                    {
                        //临时使用这种方式解决集合修改的问题
                        var list_money = new List<double>(one.Value);
                        AddOneEllipse(one.Key, list_money, false, last_security);
                    }
                }));
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo
                    {
                        WidgetName = "TrendBigTrade",
                        Business = "market_cash_reply"
                    }, e);
            }
            WriteLog("market_cash_reply end " + _security.Code);
            return dic_time_to_list_money;
        }

        public void ClearPushJob(bool clear_cache = true)
        {
            WriteLog("ClearPushJob begin");
            if (sh_push_jobs != null)
            {
                sh_push_jobs.Stop();
                sh_push_jobs.Pushed -= new PushedEventHandler<DataResponse>(DoSubScribeReplyBigTrade);
                WriteLog("订阅 -= DoSubScribeReplyBigTrade  ");

                sh_push_jobs = null;
            }

            if (clear_cache)
            {
                if (last_cache_data != null)
                {
                    last_cache_data.Clear();
                }
            }
            WriteLog("ClearPushJob end");
        }
        #endregion

        class EllipseInfo
        {
            public Ellipse ellipse;
            public DateTime time;
            public List<double> list_money = new List<double>();
        }
        private void SetLocaction(Ellipse ellipse, double Left, double Top)
        {
            Canvas.SetLeft(ellipse, Left);
            Canvas.SetTop(ellipse, Top);
            WriteLog($"SetLocaction   {Left}   {Top}");
        }
        private EllipseInfo FindEllipseInfo(DateTime time)
        {
            foreach (var one in DicEllipseToMoney)
            {
                if (one.time == time)
                {
                    return one;
                }
            }
            return null;
        }
        private EllipseInfo FindEllipseInfo(Ellipse ell)
        {
            foreach (var one in DicEllipseToMoney)
            {
                if (one.ellipse == ell)
                {
                    return one;
                }
            }
            return null;
        }

        // 动态图形
        List<EllipseInfo> DicEllipseToMoney;

        public void AnimationViewReSize()
        {
            if (!IsFirstRequestFinish)
            {
                return;
            }
            WriteLog("AnimationViewReSize begin");


            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                ClearAnimation();
                ClearElementByFunc();
                DicEllipseToMoney.Clear();

                if (!IsShowBigTrade(_security))
                {
                    return;
                }
                if (last_cache_data == null)
                {
                    return;
                }
                ApplyOldData(last_cache_data);

            }));
            WriteLog("AnimationViewReSize end");
        }
        public void ClearAnimation()
        {
            if (trendBigTradeAnimationManger != null)
            {
                trendBigTradeAnimationManger.CleanAll();
            }
        }
        public void ClearElementByFunc()
        {
            if (DicEllipseToMoney == null)
            {
                return;
            }
            foreach (var one in DicEllipseToMoney)
            {
                Containers.GetFloatElementMask().AsCanvas().Children.Remove(one.ellipse);
                one.ellipse.PreviewMouseLeftButtonDown -= OnEllipesMouseDown;
                one.ellipse.MouseEnter -= OnEllipesMouseEnter;
                one.ellipse.MouseLeave -= OnEllipesMouseLeave;
            }
            DicEllipseToMoney.Clear();
        }

        protected virtual bool IsNeedRolling => true;
        private void AddOneEllipse(DateTime time, List<double> list_money, bool right_show, Security sec)
        {
            if (sec != _security)
            {
                return;
            }
            // 判断是否隐藏了
            if (!Containers.GetFloatElementMask().AsCanvas().IsVisible)
            {
                return;
            }
            var result = FindEllipseInfo(time);
            if (result != null)
            {
                WriteLog("AddOneEllipse 已存在 " + time.ToString("HH:mm:ss") + "   listmoney count:" + list_money.Count + " " + list_money[0]);
                var oldList = result.list_money;
                oldList.AddRange(list_money);
                result.list_money = oldList;
                if (SumList(oldList) > 0)
                {
                    result.ellipse.SetResourceReference(Ellipse.FillProperty, BrushKeys.Red6);
                }
                else
                {
                    result.ellipse.SetResourceReference(Ellipse.FillProperty, BrushKeys.Green6);
                }
                // 此处与基础图形大体一样，但是不用缓存数据，当拖动时会刷新图层
                if (right_show)
                {
                    // 显示在右边
                    // 先给相应图形 再给动量
                    double x = DataProvider.trendDataCollection.GetMouseXByDatetime(time);
                    if (x <= 0)
                    {
                        return;
                    }
                    double price = DataProvider.trendDataCollection.GetPriceByIndex(time);
                    if (!DataProvider.trendDataCollection.GetMouseYbyYValue(price, out double y))
                    {
                        return;
                    }
                    var new_x = x + 2.5;
                    var new_y = y;
                    foreach (var one in list_money)
                    {
                        // 判断是否隐藏了
                        if (!Containers.GetFloatElementMask().AsCanvas().IsVisible)
                        {
                            return;
                        }
                        trendBigTradeAnimationManger.BeginInvokeShowPush(new_x, new_y, one, time);
                    }
                }
                else
                {
                    // 显示在正中
                    double x = DataProvider.trendDataCollection.GetMouseXByDatetime(time);
                    if (x <= 0)
                    {

                        return;
                    }
                    double price = DataProvider.trendDataCollection.GetPriceByIndex(time);
                    if (!DataProvider.trendDataCollection.GetMouseYbyYValue(price, out double y))
                    {

                        return;
                    }
                    if (sec != _security)
                    {
                        return;
                    }

                    var new_y = y - 5.0 / 2;
                    SetLocaction(result.ellipse, x - 5.0 / 2, new_y);
                }
            }
            else
            {
                DateTime date = time;
                WriteLog("AddOneEllipse 不存在 " + time.ToString("HH:mm:ss") + "   listmoney count:" + list_money.Count + " " + list_money[0]);
                double x = DataProvider.trendDataCollection.GetMouseXByDatetime(date);
                if (x <= 0)
                {
                    return;
                }
                double price = DataProvider.trendDataCollection.GetPriceByIndex(date);
                if (Double.IsNaN(price))
                {
                    return;
                }
                Ellipse temp_ellipse = new Ellipse();
                temp_ellipse.Width = 5;
                temp_ellipse.Height = 5;
                if (SumList(list_money) > 0)
                {
                    temp_ellipse.SetResourceReference(Ellipse.FillProperty, BrushKeys.Red6);
                }
                else
                {
                    temp_ellipse.SetResourceReference(Ellipse.FillProperty, BrushKeys.Green6);
                }
                if (!DataProvider.trendDataCollection.GetMouseYbyYValue(price, out double y))
                {
                    return;
                }
                if (sec != _security)
                {
                    return;
                }
                Containers.GetFloatElementMask().AddElement("bigtrade", temp_ellipse);

                var new_y = y - 5.0 / 2;
                SetLocaction(temp_ellipse, x - 5.0 / 2, new_y);

                temp_ellipse.PreviewMouseLeftButtonDown += OnEllipesMouseDown;
                temp_ellipse.MouseEnter += OnEllipesMouseEnter;
                temp_ellipse.MouseLeave += OnEllipesMouseLeave;

                EllipseInfo temp = new EllipseInfo();
                temp.ellipse = temp_ellipse;
                temp.time = time;
                temp.list_money = new List<double>(list_money);
                DicEllipseToMoney.Add(temp);
                if (IsNeedRolling)
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation ellipse_animation = new DoubleAnimation(0.5, 1.0, new Duration(TimeSpan.FromSeconds(3)));
                    ellipse_animation.FillBehavior = FillBehavior.Stop;
                    sb.Children.Add(ellipse_animation);
                    Storyboard.SetTargetProperty(ellipse_animation, new PropertyPath(UIElement.OpacityProperty));
                    Storyboard.SetTarget(ellipse_animation, temp_ellipse);
                    Storyboard.SetTargetName(temp_ellipse, "label_rolling");
                    sb.Begin();
                }

                if (right_show)
                {
                    var new_x = x;
                    var push_y = y;
                    foreach (var one in list_money)
                    {
                        WriteLog("BeginInvokeShowPush" + time.ToString("HH:mm:ss") + "  " + one);
                        trendBigTradeAnimationManger.BeginInvokeShowPush(new_x, push_y, one, time);

                    }
                }
            }
        }

        private double SumList(List<double> list_money)
        {
            double temp_sum = 0;
            foreach (var one in list_money)
            {
                temp_sum += one;
            }
            return temp_sum;
        }

        #region 相关事件
        private void OnEllipesMouseDown(object obj, MouseButtonEventArgs e)
        {
            if (obj is Ellipse)
            {
                //判断是否是单击
                var finder = FindEllipseInfo(obj as Ellipse);
                if (finder != null)
                {
                    var X = Canvas.GetLeft(obj as Ellipse) + 3.5;
                    var Y = Canvas.GetTop(obj as Ellipse);
                    trendBigTradeAnimationManger.BeginInvokeShowClick(X, Y, finder.list_money);
                    ///埋点     
                    WeldalioBratenor.Current.SendActionAnywhere(25138, PageNames.QuotationPage, default(Weldalio.Sdk.BratenorInputDevice), default(Weldalio.Sdk.BratenorUserInput), default(Weldalio.Sdk.BratenorBurying), new string[] { "个股.click_大单异动_分时" });
                    e.Handled = true;
                    return;
                }

            }
        }
        private void OnEllipesMouseEnter(object obj, MouseEventArgs e)
        {
            if (obj is Ellipse)
            {
                (obj as Ellipse).Width = 5 * 2 * 0.9;
                (obj as Ellipse).Height = 5 * 2 * 0.9;
                var new_x = Canvas.GetLeft(obj as Ellipse) - (5 * 2 * 0.9 - 5) / 2;
                var new_y = Canvas.GetTop(obj as Ellipse) - (5 * 2 * 0.9 - 5) / 2;
                SetLocaction(obj as Ellipse, new_x, new_y);
            }
        }
        private void OnEllipesMouseLeave(object obj, MouseEventArgs e)
        {
            if (obj is Ellipse)
            {
                (obj as Ellipse).Width = 5;
                (obj as Ellipse).Height = 5;
                var new_x = Canvas.GetLeft(obj as Ellipse) + (5 * 2 * 0.9 - 5) / 2;
                var new_y = Canvas.GetTop(obj as Ellipse) + (5 * 2 * 0.9 - 5) / 2;
                SetLocaction(obj as Ellipse, new_x, new_y);
            }
        }
        #endregion

        #region LOG
        private void WriteLog(string str_log)
        {
#if DEBUG
            using (FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "//bigtrade_log.txt", FileMode.Append))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    sw.WriteLine(NewProtocol.DataCenter.ServerTimeV2.ToString("HH:mm:ss") + "   " + str_log);

                }
            }
#endif
        }
        #endregion
    }
}
