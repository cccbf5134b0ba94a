/*
 * A one-line clickable strip that shows a target security's name and a price, change and
 * percentage text coloured by a brush key. Setting security requests a realtime snapshot,
 * subscribes to pushes, and fills the strip on the UI thread; later pushes refresh the price text.
 * StartDataFeed repeats this cycle and StopDataFeed drops the subscriptions. Clicking sends the
 * security to the keyboard-elf command, hovering the name opens a mini trend popup, and a change
 * to the rise-and-fall setting restarts the feed while the strip is visible.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.Extension;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Flight.Base;
using System.Linq.Expressions;
using Weldalio.Interface;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.CompositeControl.OptionControl;
using System.Windows.Media;
using Weldalio.Api.Quotes;
using System.Windows.Media.TextFormatting;
using static Weldalio.Sdk.ModuleModel.WidgetKeys;
using System.Runtime.CompilerServices;

namespace Weldalio.Widgets
{
    public class OptionTargetSecurityWidget : Widget, ISecuritySettable
    {
        #region Data

        private string _foregroundKey;

        private Security _security;

        /// <summary>
        /// The same field list is used for the snapshot request, for parsing its reply, and for the
        /// push subscription.
        /// </summary>
        private List<QuoteField> _subScribeFields = new List<QuoteField> {
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.open,
            QuoteFields.pre_settlement,
            QuoteFields.futures_rise_amount,
            QuoteFields.futures_rise_percentage};

        /// <summary>
        /// PushStop unhooks, stops and clears every job here. SubscribeAsync calls it before
        /// adding, so the list is emptied before each new job is added.
        /// </summary>
        private List<DataPushJob> _pushJobs = new List<DataPushJob>();

        /// <summary>
        /// The reference value passed to GetSecurityPriceInfo on pushes. It is set from the
        /// snapshot's latest price, or to double.MinValue when that price is missing or NaN, and is
        /// then replaced by each plClosePercent a refreshing push returns.
        /// </summary>
        private double _lastPrice = -1;

        private TextBlock _targetTb = new TextBlock()
        {
            Text = "标的：",
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(3, 0, 0, 0)
        };

        private TextBlock _securityTb = new TextBlock()
        {
            VerticalAlignment = VerticalAlignment.Center
        };

        private TextBlock _riseAmountTb = new TextBlock()
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(8, 0, 0, 0),
        };

        private WeldalioIcon _rightIcon = new WeldalioIcon("GeometryGroup.RightArrow")
        {
            Width = 12,
            Height = 12,
        };
        #endregion

        #region Constructor

        public OptionTargetSecurityWidget()
        {
            this.BorderThickness = new Thickness(0, 1, 0, 0);
            this.Height = 28;

            // With LastChildFill off, the arrow icon docks at the far right instead of stretching
            // across the leftover space.
            DockPanel content = new DockPanel { LastChildFill = false };
            content.AddChild(this._targetTb, Dock.Left);
            this._targetTb.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            this._targetTb.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
            content.AddChild(this._securityTb, Dock.Left);
            this._securityTb.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.SecurityName);
            this._securityTb.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
            content.AddChild(this._riseAmountTb, Dock.Left);
            this._riseAmountTb.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
            content.AddChild(this._rightIcon, Dock.Right);

            this.Child = content;

            this.MouseEnter += OptionTargetSecurityWidget_MouseEnter;
            this.MouseLeave += OptionTargetSecurityWidget_MouseLeave;
            this.MouseUp += OptionTargetSecurityWidget_MouseUp;

            this._securityTb.MouseEnter += SecurityTb_MouseEnter;
            this._securityTb.MouseLeave += SecurityTb_MouseLeave;
            // The constructor adds a RiseAndFallMode handler; Dispose removes it.
            Jalsavan.Sdk.AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, this.RiseTypeChanged);
        }

        #endregion

        public override bool isLogicSealMember
        {
            // Always false; the setter discards assignments.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Forwards to security, so assigning through ISecuritySettable also starts a new snapshot
        /// request.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                this._security = value;
                // The returned task is not awaited, so the setter returns before the snapshot
                // arrives.
                this.RequestLastPriceAsync();
            }
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // Stops the current pushes and reloads the snapshot, and the reload subscribes again.
            this.PushStop();
            this.RequestLastPriceAsync();
        }

        public override void StopDataFeed()
        {
            this.PushStop();
        }

        public override void Dispose()
        {
            Jalsavan.Sdk.AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, this.RiseTypeChanged);
            base.Dispose();
        }

        private void RiseTypeChanged()
        {
            // A hidden strip keeps its feed stopped; it is started again when shown.
            if (this.IsVisible)
            {
                this.StartDataFeed();
            }
        }

        #region Event

        private void OptionTargetSecurityWidget_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks do nothing for a null or bad security. Otherwise the security goes to the
            // keyboard_elf_result_cast command with an empty list, tagged as coming from the
            // option quote view.
            if (!Security.IsNullOrBad(this.security))
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs
                {
                    BlockID = Blocks.bad,
                    ListSecurity = new List<Security>(),
                    NewSecurity = this.security,
                    FromType = WhereFromType.OPTION_QUOTE_META
                };
                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args, this.ParentWindow);
            }
        }

        private void OptionTargetSecurityWidget_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void OptionTargetSecurityWidget_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void SecurityTb_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only hovering the name text opens the small-style mini trend popup anchored to it;
            // leaving the name closes it.
            Weldalio.CompositeControl.MiniTrendWindowPopupManager.Instance.ShowPopUpWindow(this.security, this._securityTb, Weldalio.CompositeControl.MiniTrendWindowPopupManager.PopupStyle.SmallIndexControl);
        }

        private void SecurityTb_MouseLeave(object sender, MouseEventArgs e)
        {
            Weldalio.CompositeControl.MiniTrendWindowPopupManager.Instance.ClosePopup();
        }
        #endregion

        #region Helpers
        public async Task RequestLastPriceAsync()
        {
            this.PushStop();
            // Returns before any request for a null security or BadSecurity, leaving the strip's
            // old text and no subscription.
            if (this.security == null || this.security.Equals(Security.BadSecurity))
            {
                return;
            }
            // double.MinValue stands for no price, both when latest is absent and when it is NaN.
            double lastPrice = double.MinValue;
            var responses = await DataCenterWrap.RequestRealtimeV2(this.security, this._subScribeFields);
            RealtimeReplyData reply = new RealtimeReplyData(responses, this._subScribeFields);
            responses.Reset();

            // If the reply lacks this security, nothing is displayed and no subscription is made.
            if (reply.data.ContainsKey(this.security))
            {
                var item = reply.data[this.security];
                if (item.ContainsKey(QuoteFields.latest))
                {
                    lastPrice = item[QuoteFields.latest].ValueAsDouble();
                    if (double.IsNaN(lastPrice))
                    {
                        lastPrice = double.MinValue;
                    }
                }
                this._lastPrice = lastPrice;

                string securityInfo = string.Empty;
                // The name is shown only when both security_name and full_code are present;
                // otherwise the name text becomes empty.
                if (item.ContainsKey(QuoteFields.security_name) && item.ContainsKey(QuoteFields.full_code))
                {
                    string name = FieldTextConverter.Convert(this.security, QuoteFields.security_name, item, FieldValueFormat.enm_Ext);
                    securityInfo = name;
                }
                // Subscribing comes before the first UI update, so pushes can arrive before the
                // snapshot text is set. DoSubScribeReply dispatches its own updates.
                await this.SubscribeAsync();

                // Invoke blocks until the UI thread has run the update. The snapshot passes
                // double.MinValue rather than _lastPrice as the reference, and its text joins
                // Price, Last and percentage.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this._securityTb.Text = securityInfo;
                    double plClosePercent = double.NaN;
                    string Price = string.Empty;
                    string Last = string.Empty;
                    string percentage = string.Empty;
                    string priceBrush = string.Empty;
                    OptionCommon.GetSecurityPriceInfo(this.security, item, double.MinValue, ref plClosePercent, ref Price, ref Last, ref percentage, ref priceBrush);
                    this.SetInfoText($"{Price}  {Last}  {percentage}", priceBrush);
                });
            }
        }

        public async Task SubscribeAsync()
        {
            this.PushStop();
            var pushJob = await DataCenterWrap.SubscribeRealtimeV2(this.security, this._subScribeFields);

            pushJob.Pushed += this.DoSubScribeReply;
            this._pushJobs.Add(pushJob);
        }

        private void PushStop()
        {
            // Each handler is detached before the jobs are stopped and cleared, so a job that
            // raises Pushed after it stops no longer reaches this widget.
            foreach (var pushjob in this._pushJobs)
            {
                pushjob.Pushed -= this.DoSubScribeReply;
            }

            this._pushJobs.Stop();
            this._pushJobs.Clear();
        }

        private void DoSubScribeReply(DataPushJob pushJob, DataResponse rspV2)
        {
            // Replies are ignored unless they are DataResponseV2 and their pushed changes include
            // this security.
            var rsps = rspV2 as DataResponseV2;
            if (rsps == null)
            {
                return;
            }
            if (!rsps.AsPushChanged().ContainsKey(this.security))
            {
                return;
            }
            var pushData = new GenericSubscribePushData(rspV2 as DataResponseV2, this._subScribeFields);
            var item = pushData.find_data_by_security(this.security);

            double plClosePercent = double.NaN;
            string lastText = string.Empty;
            string amountttext = string.Empty;
            string percentagetext = string.Empty;
            string PriceBrush = string.Empty;
            bool refresh = OptionCommon.GetSecurityPriceInfo(this.security, item, this._lastPrice, ref plClosePercent, ref lastText, ref amountttext, ref percentagetext, ref PriceBrush);

            // Only when GetSecurityPriceInfo reports a refresh is plClosePercent stored as the
            // next reference, and the text update is queued at background priority without waiting
            // for it.
            if (refresh)
            {
                this._lastPrice = plClosePercent;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    this.SetInfoText($"{lastText}  {amountttext}  {percentagetext}", PriceBrush);
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        public void SetInfoText(string text, string brushKey)
        {
            this._riseAmountTb.Text = text;
            // The text is set on every call, but the foreground brush is reapplied only when the
            // key differs from the one kept in _foregroundKey.
            if (this._foregroundKey != brushKey)
            {
                this._foregroundKey = brushKey;
                this._riseAmountTb.SetForegroundKey(brushKey);
            }
        }
        #endregion
    }
}
