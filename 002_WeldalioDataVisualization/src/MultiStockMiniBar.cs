/*
 * Shows a one-row quote strip for the current security: name, latest price, a rise/fall arrow,
 * rise amount and rise percentage. The constructor builds the labels, and CreateMiniBar docks them
 * into a panel and hooks the self-stock change event. StartDataFeed fetches one realtime snapshot,
 * paints every label through DoneUI, then subscribes to pushes for the three numeric fields.
 * Pushed updates are marshalled onto the UI thread and repaint only the fields they carry. The
 * Push_job setter stops any earlier subscription before storing a new one, and Dispose unhooks the
 * event and stops the feed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Futures.IndicatorEngine;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.DataVisualization.Component;

namespace Weldalio.DataVisualization
{
    public class MultiStockMiniBar : ChartBarBase, IDisposable
    {
        private readonly Label namelab;
        private readonly Label pricelab;
        private readonly Label arrowlab;
        private readonly Label riseamoutlab;
        private readonly Label riseperclab;
        private readonly WeldalioIcon IconFall;
        private readonly WeldalioIcon IconRise;
        /// <summary>
        /// Order matters: DoSubPushJob subscribes to entries 1 to 3 only, so the first entry (the
        /// name by default) is read once from the snapshot and never from pushes.
        /// </summary>
        private List<QuoteField> _req_field;
        /// <summary>
        /// Current push subscription; always assign it through Push_job so the old job is stopped
        /// first.
        /// </summary>
        private DataPushJob _push_job;

        /// <summary>
        /// LastChildFill is false so the last label keeps its natural width instead of stretching.
        /// Labels are added in display order, which sets their left-to-right order in the panel.
        /// </summary>
        public override ChartBarBase CreateMiniBar()
        {
            DockPanel root = new DockPanel()
            {
                LastChildFill = false
            };
            SetBackgroundKey(BrushKeys.F3);

            root.AddChild(namelab);
            root.AddChild(pricelab);
            root.AddChild(arrowlab);
            root.AddChild(riseamoutlab);
            root.AddChild(riseperclab);

            namelab.SetFontSizeKey(FontKeys.Smaller);
            pricelab.SetFontSizeKey(FontKeys.Smaller);
            arrowlab.SetFontSizeKey(FontKeys.Smaller);
            riseamoutlab.SetFontSizeKey(FontKeys.Smaller);
            riseperclab.SetFontSizeKey(FontKeys.Smaller);

            Child = root;
            // Paired with the unsubscribe in Dispose; without that, the shared SelfStock source
            // would keep this bar alive.
            NewProtocol.SelfStock.SelfStockChanged += new SelfStockChangedEventHandler(SelfStock_SelfStockChanged);

            return this;
        }
        /// <summary>
        /// Read from ViewDataContext on every access, so after the security changes, formatting and
        /// lookups follow the new one.
        /// </summary>
        public Security security
        {
            get
            {
                return ViewDataContext.Security;
            }
        }

        /// <summary>
        /// Every text label starts as "--" until data arrives; arrowlab has no side margin and is
        /// centred vertically because it holds an icon rather than text.
        /// </summary>
        public MultiStockMiniBar()
        {
            this.namelab = new Label()
            {
                Content = "--",
                Margin = new Thickness(8, 0, 0, 0),
                Padding = new Thickness(0, 2, 0, 2)
            };
            this.pricelab = new Label()
            {
                Content = "--",
                Margin = new Thickness(8, 0, 0, 0),
                Padding = new Thickness(0, 2, 0, 2)
            };
            this.arrowlab = new Label()
            {
                Content = "--",
                Margin = new Thickness(0),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            this.riseamoutlab = new Label()
            {
                Content = "--",
                Margin = new Thickness(8, 0, 0, 0),
                Padding = new Thickness(0, 2, 0, 2)
            };

            this.riseperclab = new Label()
            {
                Content = "--",
                Margin = new Thickness(8, 0, 0, 0),
                Padding = new Thickness(0, 2, 0, 2)
            };
            this.IconFall = new WeldalioIcon("Geometry.Fall", BrushKeys.DataFall, BrushKeys.DataFall)
            {
                Padding = new Thickness(2, 0, 2, 0)
            };
            this.IconRise = new WeldalioIcon("Geometry.Rise", BrushKeys.DataRise, BrushKeys.DataRise)
            {
                Padding = new Thickness(2, 0, 2, 0)
            };


            this._req_field = new List<QuoteField>()
            {
                QuoteFields.security_name,QuoteFields.latest,QuoteFields.rise_amount,QuoteFields.rise_percentage
            };
        }

        /// <summary>
        /// The setter copies the sequence into a new list, so later changes to the caller's
        /// collection do not reach this bar.
        /// </summary>
        public IEnumerable<QuoteField> fields
        {
            get
            {
                return this._req_field;
            }
            set
            {
                this._req_field = value.ToList();
            }
        }

        public override bool isLogicSealMember
        {
            get; set;
        }

        /// <summary>
        /// NaN, infinities and double.MaxValue/MinValue all show as "--". Other values use the
        /// security's decimal count, e.g. 3 decimals gives format "F3", so 12.5 becomes "12.500".
        /// </summary>
        private string FieldConvertToString(Security security, double value)
        {
            if (double.IsNaN(value) || value == double.MaxValue || value == double.MinValue || double.IsInfinity(value))
                return "--";

            UInt32 decimalCount = security.GetCodeDecimal();
            return value.ToString(string.Format("F{0}", decimalCount));
        }

        /// <summary>
        /// Only labels whose field is present in dic are touched, so a partial push leaves the
        /// other labels showing their last values. With ispushed set the name is skipped, since
        /// pushes do not include it.
        /// </summary>
        private void DoneUI(Dictionary<Field, object> dic, bool ispushed = false)
        {
            if (!ispushed && dic.ContainsKey(QuoteFields.security_name))
            {
                string str = FieldTextConverter.Convert(this.security, QuoteFields.security_name, dic);
                namelab.Content = Languages.GetCurrentLanguageText(str);
                namelab.SetForegroundKey(FieldColorKeyCoverter.Convert(this.security, QuoteFields.security_name, dic, FieldValueColor.Title));
            }
            if (dic.ContainsKey(QuoteFields.latest))
            {
                this.pricelab.Content = Languages.GetCurrentLanguageText(FieldConvertToString(this.security, dic[QuoteFields.latest].ValueAsDouble()));
                this.pricelab.SetForegroundKey(FieldColorKeyCoverter.Convert(this.security, QuoteFields.latest, dic, FieldValueColor.ComparePreClose));
            }
            if (dic.ContainsKey(QuoteFields.rise_amount))
            {
                this.riseamoutlab.Content = Languages.GetCurrentLanguageText(FieldConvertToString(this.security, dic[QuoteFields.rise_amount].ValueAsDouble()));
                this.riseamoutlab.SetForegroundKey(FieldColorKeyCoverter.Convert(this.security, QuoteFields.rise_amount, dic, FieldValueColor.RiseFall));
            }
            if (dic.ContainsKey(QuoteFields.rise_percentage))
            {
                string str = Languages.GetCurrentLanguageText(FieldConvertToString(this.security, dic[QuoteFields.rise_percentage].ValueAsDouble()));
                // The percent sign is added only to a formatted number, e.g. 1.5 with 2 decimals
                // becomes "1.50%", while a missing value stays "--".
                this.riseperclab.Content = str == "--" ? str : str + "%";
                this.riseperclab.SetForegroundKey(FieldColorKeyCoverter.Convert(this.security, QuoteFields.rise_percentage, dic, FieldValueColor.RiseFall));

                object value;
                // Always succeeds here, because the ContainsKey check above guarded this block.
                dic.TryGetValue(QuoteFields.rise_percentage, out value);
                SetArrow(value.ValueAsDouble());
            }
        }
        /// <summary>
        /// Zero or NaN hides the arrow. A positive value shows the rise icon, and a negative value
        /// shows the fall icon.
        /// </summary>
        private void SetArrow(double value)
        {
            if (double.IsNaN(value) || value == 0.0)
            {
                this.arrowlab.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.arrowlab.Visibility = Visibility.Visible;
                this.arrowlab.Content = (value > 0) ? IconRise : IconFall;

            }
        }


        /// <summary>
        /// IsVisible is checked again after the await because the bar may have been hidden while
        /// the request was pending. The push subscription starts only if the snapshot contains the
        /// security.
        /// </summary>
        public async override void StartDataFeed()
        {
            if (!IsVisible)
                return;
            var reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(security, fields), _req_field.ToList(), null);
            if (!IsVisible)
                return;
            if (reply.data.TryGetValue(security, out var dic))
            {
                DoneUI(dic);
                DoSubPushJob();
            }
        }
        DataPushJob Push_job
        {
            get
            {
                return _push_job;
            }

            // Stops and drops the previous job before replacing it, so assigning a new job or null
            // never leaves two subscriptions pushing into the labels.
            set
            {
                if (_push_job != null)
                {
                    _push_job.Stop();
                    _push_job = null;
                }
                _push_job = value;
            }
        }

        private void DoSubPushJob()
        {
            // With the default field list, GetRange(1, 3) yields latest, rise_amount and
            // rise_percentage, which leaves out security_name.
            Push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(this.security, this._req_field.ToList().GetRange(1, 3));
            Push_job.Pushed += Push_job_Pushed;
        }

        private void Push_job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            // Ignores pushes whose changed set does not include this bar's security.
            if ((data_response as DataResponseV2).AsPushChanged().ContainsKey(this.security) == false)
                return;
            var data = new GenericSubscribePushData(data_response as DataResponseV2, this.fields.ToList());
            var dic = data.find_data_by_security(this.security);
            if (dic == null)
                return;
            // Invoke marshals the update onto the UI thread, because the labels are WPF controls
            // and must not be changed from the push thread.
            Dispatcher.Invoke(() =>
            {
                DoneUI(dic, true);
            });
        }

        public override void StopDataFeed()
        {
            Push_job?.Stop();
            Push_job = null;
        }

        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Matches the property name case-insensitively; a security change refetches the snapshot,
        /// and assigning a new job through Push_job stops the old subscription.
        /// </summary>
        internal override void ChartBarBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToLower() == "security")
            {
                StartDataFeed();
            }
        }
        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            // Hidden bars ignore watchlist changes. StartDataFeed also returns early while hidden,
            // so no request would be made anyway.
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        public void Dispose()
        {
            // A new delegate over the same method and instance compares equal, so this removes the
            // handler added in CreateMiniBar.
            NewProtocol.SelfStock.SelfStockChanged -= new SelfStockChangedEventHandler(SelfStock_SelfStockChanged);
            StopDataFeed();
        }
    }
}
