/*
 * Shows two yes/no rows for one security, labelled as taking part in the closing auction and in
 * the market volatility mechanism, both decoded from the realtime quote field m_nflag. Setting
 * Security starts a one-off snapshot request and, while the widget is visible, replaces the
 * realtime subscription for the same field; StartDataFeed repeats both steps and StopDataFeed
 * closes the subscription. Both paths hand the flag text to SetStateByResult, which turns it into
 * two characters that the CT and VT setters map through DicIndex onto the right-hand text blocks.
 * Any failure while decoding shows "--" in both rows and is reported to APM.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.Context;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.Interface;
    using Weldalio.Core.Interfaces.Interface.DataAccess;
    using Weldalio.Core.Interfaces.Interface.Models;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Apm;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

    public class HkExtraWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Always true; the setter throws away any value assigned to it.
        /// </summary>
        public override bool isLogicSealMember { get { return true; } set { } }

        /// <summary>
        /// Built when the field is initialized, so CreateDefaultLayout (run in the constructor
        /// before SetWidgetLayout) wraps the same Grid that SetWidgetLayout fills in afterwards.
        /// </summary>
        private Grid rootPanel = new Grid();
        private TextBlock CASTxtLeft = new() { Text = "参与收市竞价交易" };
        private TextBlock VCMTxtLeft = new() { Text = "参与市场波动调节机制" };
        /// <summary>
        /// Right-hand value for the auction row; it is written only through the CT setter.
        /// </summary>
        private TextBlock CASTxtRight = new();
        private TextBlock VCMTxtRight = new();

        private static IDataAccessor DataAccessor => Sdk.WeldalioContextHelper.WeldalioContext?.DataAccessor;

        private void SetWidgetLayout()
        {
            // LastChildFill is off so the right-docked value stays at the right edge instead of
            // stretching across the remaining space.
            var rowTop = new DockPanel() {LastChildFill = false };
            var rowBottom = new DockPanel() { LastChildFill = false };

            // Two star rows of equal weight, so each row gets half the height.
            rootPanel.AddRows(
                new GridLength(50, GridUnitType.Star),
                new GridLength(50, GridUnitType.Star));

            rowTop.Children.Add(CASTxtLeft);
            rowTop.Children.Add(CASTxtRight);
            DockPanel.SetDock(CASTxtLeft, Dock.Left);
            DockPanel.SetDock(CASTxtRight, Dock.Right);


            DockPanel.SetDock(VCMTxtLeft, Dock.Left);
            DockPanel.SetDock(VCMTxtRight, Dock.Right);
            rowBottom.Children.Add(VCMTxtLeft);
            rowBottom.Children.Add(VCMTxtRight);

            rootPanel.Children.Add(rowTop);
            rootPanel.Children.Add(rowBottom);
            // Only the value blocks get the data-field brush; the labels keep the default
            // foreground.
            CASTxtRight.SetForegroundKey(BrushKeys.DataFieldValue);
            VCMTxtRight.SetForegroundKey(BrushKeys.DataFieldValue);

            rootPanel.Margin = new Thickness(4, 0, 4, 2);
            Grid.SetRow(rowTop, 0);
            Grid.SetRow(rowBottom, 1);
        }

        public HkExtraWidget(ViewableModule parent_module) : base(parent_module)
        {
            var defalutLayout = CreateDefaultLayout();
            defalutLayout.SetDefaultFontConfig();
            this.Child = defalutLayout;
            SetWidgetLayout();
        }

        public UserControl CreateDefaultLayout()
        {
            var userControl = new UserControl();
            userControl.Content = rootPanel;
            return userControl;
        }

        /// <summary>
        /// 市场转换
        /// </summary>
        /// <param name="market"></param>
        public override void MarketChanged(string market) { }

        private List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// 开始订阅, 需要在页面准备好之后再做行情订阅
        /// </summary>
        public override void StartDataFeed()
        {
            // The snapshot fills the rows at once, and the subscription keeps them current while
            // the widget is visible.
            do_request(Security);
            do_subscriptionAsync();
        }       

        /// <summary>
        /// 停止订阅
        /// </summary>
        public override void StopDataFeed()
        {
            pushWrapper?.Close();
        }

        private IPushWrapper<IRealtimeSubScribeData> pushWrapper { get; set; }
        private void do_subscriptionAsync()
        {
            // A null or bad security gets no subscription.
            if (Security.IsNullOrBad(Security)) return;
            // Closed before resubscribing, so at most one push stream feeds this widget.
            pushWrapper?.Close();
            // A hidden widget does not subscribe; StartDataFeed calls this method again.
            if (this.IsVisible)
            {
                var list = new List<QuoteField>
                {
                    QuoteField.m_nflag
                };
                // Reads the field _security, so SetSecurityValue must assign it before calling
                // here.
                var parameter = DataAccessor.ParameterFactory.Realtime.Create(_security, list);
                pushWrapper = DataAccessor.SubscribeRealtime(parameter);
                pushWrapper.ParseDataPushed += PushJobs_Pushed;
            }
        }

        private void PushJobs_Pushed(IPushWrapper<IRealtimeSubScribeData> pushWrapper, IRealtimeSubScribeData subScribeData)
        {
            // Pushes without data for the current security are dropped, so a stream still
            // delivering for a previous security cannot overwrite the rows.
            if(!subScribeData.Data.TryGetValue(_security, out var d)) return;
            if(d.TryGetValue(QuoteField.m_nflag, out var o))
            {
                // The text blocks belong to the UI thread, so the update is queued on the
                // dispatcher and not run on the thread that raised the push.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetStateByResult(o.ToString());
                }));
            }           
        }


        /// <summary>
        /// 请求一个股票的行情
        /// </summary>
        private async void do_request(Security security)
        {
            // Works on the parameter rather than _security, so it can start before the field is
            // updated.
            if (Security.IsNullOrBad(security)) return;
            var parameter = DataAccessor.ParameterFactory.Realtime.Create(security, new[] { QuoteField.m_nflag });
            var r = await DataAccessor.RequestRealtimeDataAsync(parameter);
            // A null Data or a missing security leaves the rows unchanged.
            if (r.Data is { } && r.Data.TryGetValue(security, out var d))
            {
                var result = d[QuoteField.m_nflag].ToString();
                SetStateByResult(result);
            }

        }

        // 状态判断：0 / 1 表示CT状态展示方式，开收竞价控制位
        // 仅当状态服务数据为 2 / 3 的时候才需要展示VCM状态
        private Dictionary<char, string> DicIndex = new Dictionary<char, string>()
        {
            ['0'] = "否",
            ['1'] = "是",
            ['n'] = "--",
        };


        /// <summary>
        /// Set-only. It maps the bit-0 character to the auction row; any key other than '0', '1' or
        /// 'n' throws KeyNotFoundException.
        /// </summary>
        public char CT
        {
            set
            {
                CASTxtRight.Text = DicIndex[value];
            }
        }

        /// <summary>
        /// Set-only companion for the volatility row, using the same lookup.
        /// </summary>
        public char VT
        {
            set
            {
                VCMTxtRight.Text = DicIndex[value];
            }
        }


        private void SetOtherState(string result)
        {
            //默认为二级制  0                       CT

            int number = 0;
            // Text that does not parse leaves both rows unchanged.
            if (Int32.TryParse(result, out number))
            {
                // Binary digits come most significant first, so the last char is bit 0 (CT) and
                // the one before it is bit 1 (VT). Example: "2" gives "10", so CT is '0' (否) and
                // VT is '1' (是); "3" gives "11", so both rows show 是.
                char[] array = Convert.ToString(number, 2).ToCharArray();
                var list = array.ToList();
                CT = list.Last();
                list.RemoveAt(list.Count - 1);
                // If a value of 0 or 1 reaches this point (for example "01"), the list is empty
                // after the removal, Last throws InvalidOperationException, and the caller's catch
                // shows "--" in both rows.
                VT = list.Last();
            }
        }

        private void SetState(string result)
        {
            // Reached only for the single-character strings "0" and "1", which Convert.ToChar
            // accepts; VT is forced to '0' (否).
            CT = Convert.ToChar(result);
            VT = '0';
        }

        private void SetStateByResult(string result)
        {
            try
            {
                // Exactly "0" or "1" carries only the auction bit; any other text is read as a
                // number that holds both bits.
                if (result.Equals("0") || result.Equals("1"))
                {
                    SetState(result);
                }
                else
                {
                    SetOtherState(result);
                }
            }
            catch (Exception ex)
            {
                // Both rows fall back to "--" through the 'n' entry in DicIndex.
                CT = VT = 'n';

                //Apm监控
                var apmInfo = new WidgetStatisticInfo
                {
                    WidgetName = "HkExtraWidget",
                    Business = "SetStateByResult"
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(apmInfo, ex);
            }
        }

        private void SetSecurityValue(Security value)
        {
            // Order matters: request with the new value, then assign the field, then resubscribe.
            // do_subscriptionAsync reads _security and PushJobs_Pushed filters on it.
            do_request(value);
            this._security = value;
            do_subscriptionAsync();
        }

        /// <summary>
        /// Starts as BadSecurity, so nothing is requested or subscribed until a real security is
        /// set.
        /// </summary>
        Security _security = Security.BadSecurity;
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {

                // There is no equality check, so setting the same security again repeats both the
                // request and the resubscription.
                SetSecurityValue(value);
            }
        }

    }

}
