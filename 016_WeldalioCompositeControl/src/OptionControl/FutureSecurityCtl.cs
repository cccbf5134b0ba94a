/*
 * Shows the latest price, change and change percentage of the contract in FutureSecurity, and
 * keeps them live through a realtime quote subscription. SubscribeAsync opens a push job for a
 * fixed field list. For each push, DoSubScribeReply decodes this contract's values, stores
 * LastPrice, updates the text on the dispatcher and raises LastPriceChangedEvent. A change of the
 * rise-and-fall display setting triggers a one-off price request and a fresh subscription; that
 * setting subscription is made in the constructor and removed in Dispose. Clicking the code text
 * opens the contract on the quotation page when jumping is enabled.
 */
using Jalsavan.Sdk;
using Flight.Base;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Table;
using System.Linq;
namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 期权标的合约筛选
    /// </summary>
    public partial class FutureSecurityCtl : UserControl, IDisposable
    {
        /// <summary>
        /// The same list object both requests the subscription and decodes each push, so any change
        /// here applies to both at once.
        /// </summary>
        private List<Weldalio.Core.QuoteField> _subScribeFields = new List<Weldalio.Core.QuoteField>()
        {
            QuoteFields.full_code,
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.open,
            QuoteFields.pre_settlement,
            QuoteFields.futures_rise_amount,
            QuoteFields.futures_rise_percentage
        };
        /// <summary>
        /// Push jobs currently attached to DoSubScribeReply; PushStop empties it, and a completed
        /// SubscribeAsync leaves exactly one job in it.
        /// </summary>
        private List<Weldalio.Core.Protocols.DataPushJob> _pushJobs = new List<Weldalio.Core.Protocols.DataPushJob>();
        /// <summary>
        /// Passed to OptionCommon.GetSecurityPriceInfo as the previous price on each push, and
        /// updated from its result; it starts at double.MinValue, the same value
        /// RiseTypeChangedAsync passes instead of it.
        /// </summary>
        public double LastPrice { get; set; } = double.MinValue;
        private string _foregroundKey;
        public double InitHeight { get; set; }
        public Weldalio.Core.Security FutureSecurity { get; set; }
        public int LeftDays { get; set; }
        public string BtnKey { get; set; }
        public bool IsSerialOption { get; private set; }// 是否为小额期权
        public bool VisibleStatus { get; set; }
        public OptionDataBoardType DataBoardType { get; set; }
        public bool IsFold { get; set; }
        public event Action<FutureSecurityCtl, double, Weldalio.Core.Security, string, bool> LastPriceChangedEvent;
        public bool IsJumpEnable
        {
            get { return (bool)GetValue(IsJumpEnableProperty); }
            set { SetValue(IsJumpEnableProperty, value); }
        }
        // Using a DependencyProperty as the backing store for IsJumpEnable.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsJumpEnableProperty =
            DependencyProperty.Register("IsJumpEnable", typeof(bool), typeof(FutureSecurityCtl), new PropertyMetadata(false));

        /// <summary>
        /// This is null when the control is not in a window, or the window is not a WeldalioWindow.
        /// </summary>
        public WeldalioWindow ParentWindow
        {
            get
            {
                return Window.GetWindow(this) as WeldalioWindow;
            }
        }
        /// <summary>
        /// 期权标的合约筛选
        /// </summary>
        /// <param name="security">期货合约</param>
        /// <param name="btnKey">弹出按钮名字</param>
        /// <param name="isSerialOption">是否为小额期权</param>
        /// <param name="isJumpEnable">是否能点击跳转</param>
        public FutureSecurityCtl(Security security, string btnKey, bool isSerialOption, int leftDays, bool isJumpEnable)
        {
            this.FutureSecurity = security;
            this.BtnKey = btnKey;
            this.LeftDays = leftDays;
            InitializeComponent();
            this.IsJumpEnable = isJumpEnable;
            this.IsSerialOption = isSerialOption;
            // Re-runs RiseTypeChangedAsync whenever ChartShowConfig.RiseAndFallMode changes;
            // Dispose removes this handler again with the same selector.
            AppService.ConfigAccessor.Subscribe<Weldalio.Sdk.ChartShowConfig, int>(s => s.RiseAndFallMode, RiseTypeChangedAsync);
        }
        /// <summary>
        /// 设置序列代码
        /// </summary>
        /// <param name="text"></param>
        public void SetSecurityTbText(string text)
        {
            this.SecurityTb.Text = text;
        }
        /// <summary>
        /// 设置最新价與画刷
        /// </summary>
        /// <param name="text"></param>
        /// <param name="brushKey"></param>
        public void SetRisePriceTbTextAndBrush(string text, string brushKey)
        {
            this.RisePriceTb.Text = text;
            if (this._foregroundKey != brushKey)
            {
                // SetResourceReference ties the foreground to the resource key rather than copying
                // a brush, so the colour follows later changes to that resource, such as a theme
                // switch.
                this.RisePriceTb.SetResourceReference(TextBlock.ForegroundProperty, brushKey);
            }

        }
        /// <summary>
        /// 订阅行情
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task SubscribeAsync()
        {
            // A hidden control opens no subscription, and any existing job is left as it is.
            if (!this.IsVisible)
            {
                return;
            }
            // Detaches and stops earlier jobs before the request, so no old job keeps pushing
            // during the wait.
            this.PushStop();
            var pushJob = await Jalsavan.Sdk.DataCenterWrap.SubscribeRealtimeV2(this.FutureSecurity, _subScribeFields);
            // Stopping again after the await means that when two calls overlap, the one finishing
            // last drops the job the other added, so only one job stays attached.
            this.PushStop();
            // The handler is attached only after the second PushStop, so that call cannot detach
            // the new job.
            pushJob.Pushed += DoSubScribeReply;
            _pushJobs.Add(pushJob);
        }
        /// <summary>
        /// 取消订阅
        /// </summary>
        public void PushStop()
        {
            foreach (var pushJob in _pushJobs)
            {
                pushJob.Pushed -= DoSubScribeReply;
            }
            _pushJobs.Stop();
            _pushJobs.Clear();
        }
        /// <summary>
        /// 收到订阅最新数据
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="rspV2"></param>
        private void DoSubScribeReply(Core.Protocols.DataPushJob pushJob, Weldalio.Core.Protocols.DataResponse rspV2)
        {
            // Pushes whose changed set has no entry for this contract are ignored.
            if (!(rspV2 as Core.Protocols.DataResponseV2).AsPushChanged().ContainsKey(this.FutureSecurity))
            {
                return;
            }
            // Decodes the push with the subscribed field list and picks out this contract's
            // values.
            var data = new Weldalio.Api.Quotes.GenericSubscribePushData(
                rspV2 as Weldalio.Core.Protocols.DataResponseV2,
                _subScribeFields
            ).find_data_by_security(this.FutureSecurity);
            double newlastPrice = double.NaN;
            string lastText = string.Empty;
            string amountttext = string.Empty;
            string percentagetext = string.Empty;
            string PriceBrush = string.Empty;
            // The ref arguments come back as the new price, the price, change and percentage texts
            // and a brush resource key; the display changes only when the call returns true.
            if (OptionCommon.GetSecurityPriceInfo(this.FutureSecurity, data, this.LastPrice, ref newlastPrice, ref lastText, ref amountttext, ref percentagetext, ref PriceBrush))
            {
                // LastPrice is stored before the dispatcher work runs, so the next push compares
                // against it even if the UI update is still queued.
                this.LastPrice = newlastPrice;
                // The text update and the event are queued to the application dispatcher so they
                // run on the UI thread; the lambda captures the local strings.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Price, change and percentage are joined into one text with three spaces
                    // between each.
                    this.SetRisePriceTbTextAndBrush($"{lastText}   {amountttext}   {percentagetext}", PriceBrush);
                    // A NaN price still updates the text but does not raise LastPriceChangedEvent.
                    if (!Double.IsNaN(newlastPrice))
                    {
                        this.LastPriceChangedEvent?.Invoke(this, newlastPrice, this.FutureSecurity, this.BtnKey, this.IsSerialOption);
                    }
                });
            }
        }
        /// <summary>
        /// 打开序列代码的k线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SecurityTb_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Navigation happens only when jumping is enabled and the contract passes
            // Security.IsNullOrBad.
            if (this.IsJumpEnable && !Security.IsNullOrBad(this.FutureSecurity))
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                // The command arguments carry the contract as NewSecurity, with an empty security
                // list and a mouse-click origin.
                args.BlockID = Blocks.bad;
                args.ListSecurity = new List<Weldalio.Core.Security>();
                args.NewSecurity = this.FutureSecurity;
                args.FromType = WhereFromType.OnMouseClick;
                (this.ParentWindow as Weldalio.Sdk.LayoutWindow).MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.QuotationPage);
                // Runs after the main widget has been sent to the quotation page.
                Weldalio.Sdk.ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, this.ParentWindow);
            }
        }
        /// <summary>
        /// 涨跌类型配置改变则触发
        /// </summary>
        private async void RiseTypeChangedAsync()
        {
            // The method is async void and invoked by the config accessor, so any failure is
            // caught and logged here rather than reaching the caller.
            try
            {
                if (this.IsVisible)
                {
                    // Fetches one price snapshot so the display changes right away, without
                    // waiting for the next push.
                    var data = await OptionCommon.RequestLastPriceAsync(this.FutureSecurity);
                    double newlastPrice = double.NaN;
                    string lastText = string.Empty;
                    string amountttext = string.Empty;
                    string percentagetext = string.Empty;
                    string PriceBrush = string.Empty;
                    // double.MinValue replaces the stored LastPrice as the previous price, and the
                    // results are applied whether the call returns true or false.
                    OptionCommon.GetSecurityPriceInfo(this.FutureSecurity, data, double.MinValue, ref newlastPrice, ref lastText, ref amountttext, ref percentagetext, ref PriceBrush);
                    this.LastPrice = newlastPrice;
                    this.SetRisePriceTbTextAndBrush($"{lastText}   {amountttext}   {percentagetext}", PriceBrush);
                    // SubscribeAsync stops the current job and opens a new one.
                    await this.SubscribeAsync();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(FutureSecurityCtl));
            }
        }
        public void Dispose()
        {
            // Removes the config handler added in the constructor; push jobs are stopped through
            // PushStop, not here.
            AppService.ConfigAccessor.Unsubscribe<Weldalio.Sdk.ChartShowConfig, int>(s => s.RiseAndFallMode, this.RiseTypeChangedAsync);
        }
    }
}
