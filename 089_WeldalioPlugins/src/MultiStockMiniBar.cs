/*
 * Shows a compact quote strip for one security inside a plugin title bar: name, latest price, an
 * arrow, rise amount and rise percentage, followed by a panel for numbered marks and sticky-note
 * titles. CreateMiniBar builds the layout and hooks the input and self-stock events. StartDataFeed
 * fetches one realtime snapshot, fills the labels through DoneUI, then subscribes to pushes whose
 * updates go back through DoneUI on the UI thread. Mark and sticky-note changes redraw the mark
 * panel, while list-setting, self-stock and security changes restart the feed; StopDataFeed and
 * Dispose release the push job and the handlers.
 */
#nullable enable
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using PrefabComponent.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Plugins
{
    public class MultiStockMiniBar : ChartBarBase, IDisposable
    {
        #region fields
        /// <summary>
        /// The quote labels show "--" until the first snapshot arrives, and CreateMiniBar fixes
        /// their left-to-right order in the title bar.
        /// </summary>
        private readonly Label namelab = new Label() { Content = "--", Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(0, 2, 0, 2) };
        private readonly Label pricelab = new Label() { Content = "--", Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(0, 2, 0, 2) };
        private readonly Label arrowlab = new Label() { Content = "--", Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center }; // 箭头
        private readonly Label riseamoutlab = new Label() { Content = "--", Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(0, 2, 0, 2) };
        private readonly Label riseperclab = new Label() { Content = "--", Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(0, 2, 0, 2) };
        private readonly WeldalioIcon IconFall = new WeldalioIcon("Geometry.Fall", BrushKeys.DataFall, BrushKeys.DataFall) { Padding = new Thickness(2, 0, 2, 0) };
        private readonly WeldalioIcon IconRise = new WeldalioIcon("Geometry.Rise", BrushKeys.DataRise, BrushKeys.DataRise) { Padding = new Thickness(2, 0, 2, 0) };

        /// <summary>
        /// Both marker icons start visible, but UpdateNumberOrTextMark collapses every mark first
        /// and then shows only those that have data.
        /// </summary>
        readonly WeldalioIconConst _numberMark = new WeldalioIconConst() { Visibility = Visibility.Visible, Stretch = System.Windows.Media.Stretch.None, };
        readonly WeldalioIconConst _textTMark = new WeldalioIconConst() { Visibility = Visibility.Visible, Stretch = System.Windows.Media.Stretch.None, };

        readonly TextBlock _textMark = new TextBlock() { Visibility = Visibility.Visible, VerticalAlignment = VerticalAlignment.Center, };

        readonly DockPanel _markPanel = new DockPanel()
        {
            Margin = new Thickness(8, 0, 0, 0),
        };
        /// <summary>
        /// Set once CreateMiniBar has run, and replaced by a new bubble on each hover over a text
        /// mark; until it is set, the hover handler does nothing.
        /// </summary>
        BubbleWrapper _noteBubble;

        string _securityName = string.Empty;

        /// <summary>
        /// The first entry must be the security name: DoneUI reads the name only from the initial
        /// snapshot, and DoSubPushJob subscribes only entries 1 to 3.
        /// </summary>
        List<QuoteField> _req_field = new List<QuoteField>() { QuoteFields.security_name, QuoteFields.latest, QuoteFields.rise_amount, QuoteFields.rise_percentage };

        /// <summary>
        /// The current push subscription; assign it through Push_job so that any previous job is
        /// stopped first.
        /// </summary>
        DataPushJob? _push_job;
        #endregion

        #region 更新UI
        /// <summary>
        /// The passed title bar loses its menu and title text, receives the quote labels and mark
        /// panel as head elements, and becomes this control's Child, so the control returns itself
        /// ready to show.
        /// </summary>
        public override ChartBarBase CreateMiniBar(PluginTitleBar pluginTitleBar = null)
        {

            SetBackgroundKey(BrushKeys.F3);
            pluginTitleBar.PluginMenu = null;
            pluginTitleBar.TitleLabel.Visibility = Visibility.Collapsed;
            pluginTitleBar.AddHeadElements(new[] { namelab });
            pluginTitleBar.AddHeadElements(new[] { pricelab });
            pluginTitleBar.AddHeadElements(new[] { arrowlab });
            pluginTitleBar.AddHeadElements(new[] { riseamoutlab });
            pluginTitleBar.AddHeadElements(new[] { riseperclab });

            pluginTitleBar.AddHeadElements(new[] { _markPanel });

            namelab.VerticalAlignment = VerticalAlignment.Center;
            namelab.SetFontSizeKey(FontKeys.Smaller);
            pricelab.VerticalAlignment = VerticalAlignment.Center;
            pricelab.SetFontSizeKey(FontKeys.Smaller);
            arrowlab.VerticalAlignment = VerticalAlignment.Center;
            arrowlab.SetFontSizeKey(FontKeys.Smaller);
            riseamoutlab.VerticalAlignment = VerticalAlignment.Center;
            riseamoutlab.SetFontSizeKey(FontKeys.Smaller);
            riseperclab.VerticalAlignment = VerticalAlignment.Center;
            riseperclab.SetFontSizeKey(FontKeys.Smaller);

            // The number mark docks left; the title text and the T marker dock right, so only one
            // of them shows at a time next to the number.
            _markPanel.AddChild(_numberMark, Dock.Left);
            _markPanel.AddChild(_textMark, Dock.Right);
            _markPanel.AddChild(_textTMark, Dock.Right);
            _noteBubble = new BubbleWrapper(_markPanel, null, PositionType.LeftTop, PositionType.RightBottom, true);

            Child = pluginTitleBar;
            // Only the self-stock handler lives outside this control, and Dispose detaches it
            // again.
            NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            _textMark.MouseEnter += GridMark_MouseEnter;
            _textTMark.MouseEnter += GridMark_MouseEnter;
            MouseLeftButtonDown += MultiStockMiniBar_MouseLeftButtonDown;
            return this;
        }
        private void GridMark_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_noteBubble != null)
            {
                // The bubble is rebuilt on every hover so that it shows the note as it is now, and
                // it closes when the pointer leaves the target panel.
                var note = PluginHelps.StickyNoteManager?.GetStickyNote(security);
                _noteBubble = new BubbleWrapper(_markPanel, null, PositionType.LeftTop, PositionType.RightBottom) { CloseType = BubbleCloseType.OutTargetControl };
                _noteBubble.ShowNote(note, security.ToString());
            }
        }
        /// <summary>
        /// Reads the current number mark and sticky note for the security, hides all three marks,
        /// then turns each one back on only when it has something to show.
        /// </summary>
        private void UpdateNumberOrTextMark()
        {
            var note = PluginHelps.StickyNoteManager?.GetStickyNote(security);
            NumberMark? numbermark = PluginHelps.MarkManager?.GetNumberMarkInfo(security);
            _numberMark.Visibility = Visibility.Collapsed;
            _textTMark.Visibility = Visibility.Collapsed;
            _textMark.Visibility = Visibility.Collapsed;
            if (numbermark != null)
            {
                // The drawing key is one above the mark value: a value of 2 selects
                // "DrawingImage.Marker3".
                var imgUri = string.Format("DrawingImage.Marker{0}", numbermark?.Value + 1);
                _numberMark.SetDrawing(imgUri);
                _numberMark.Visibility = Visibility.Visible;
            }
            // A missing note compares as not-true here, so without a note only the number mark can
            // appear.
            if (true == note?.TitleVisible)
            {
                // When there is no title, the T marker shows only if the note holds at least one
                // sticky note; otherwise nothing text-based is shown.
                if (string.IsNullOrEmpty(note?.Title))
                {
                    if (true == note?.StickyNotes.Any())
                    {
                        _textTMark.ImageSourceKey = "DrawingImage.MarkerT";
                        _textTMark.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    _textMark.Text = note.Title;
                    // An empty title color falls back to the default data-field brush key, and any
                    // other value is used directly as a brush key.
                    if (string.IsNullOrEmpty(note.TitleColor))
                        _textMark.SetForegroundKey(BrushKeys.DataFieldValue);
                    else
                        _textMark.SetForegroundKey(note.TitleColor);
                    _textMark.SetFontSizeKey(FontKeys.Smallest);
                    _textMark.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion
        #region ChartBar
        /// <summary>
        /// Both null-forgiving operators mean a data context with a security is expected whenever
        /// quotes are requested or shown.
        /// </summary>
        public Security security => ViewDataContext!.Security!;

        public IEnumerable<QuoteField> fields
        {
            // The setter copies the sequence into a list, so later changes to the source do not
            // affect requests.
            set => _req_field = value.ToList();
            get => _req_field;
        }
        public override bool isLogicSealMember { get; set; }

        public override void SubscribeWhenVisible()
        {
            // The list-setting subscription exists only while the control is visible and is
            // removed again in UnSubscribeWhenDisvisible.
            AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
        }

        public override void UnSubscribeWhenDisvisible()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
        }

        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            // Hidden controls ignore the event; they fetch again through StartDataFeed when they
            // are shown.
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        private void MultiStockMiniBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs action)
        {
            // A double-click opens the quotation page on the current security, passing the period
            // chosen in the period combo box.
            if (action.ClickCount >= 2)
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.double_click);
                // The period is the text of the combo box's selected item, which is then mapped to
                // a period key below.
                var periods = ((periodsLabel.Content as ComboBox).SelectionBoxItem).ToString();

                var kbArgs = new KeyboardElfResultCastArgs()
                {
                    securities = new List<Security>(),
                    new_security = security!,
                    from_type = where_from_type.chart_bar_minilist,
                    extra_params = new Dictionary<string, object>()
                };

                // The special 分时 entry becomes the TREND key; any other text is replaced by the
                // key of the period with the same name, and text with no match is passed on as it
                // is.
                if (periods != "分时")
                {
                    foreach (var item in Helpers.GetAllPeiods(true, true))
                    {
                        if (item.name == periods)
                            periods = item.Key;
                    }
                }
                else
                    periods = "TREND";
                kbArgs.extra_params.Add("periods", periods);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command!.Execute(kbArgs, ParentWindow);
            }

        }
        /// <summary>
        /// Updates only the labels whose field is present in the dictionary, so a push carrying
        /// only some fields leaves the other labels unchanged.
        /// </summary>
        private void DoneUI(Dictionary<Field, object> dic, bool ispushed = false)
        {
            // The name is taken only from the initial snapshot, since pushes are subscribed
            // without the name field.
            if (!ispushed && dic.ContainsKey(QuoteFields.security_name))
            {
                var name = FieldTextConverter.Convert(security, QuoteFields.security_name, dic, FieldValueFormat.Data);
                namelab.Content = Languages.GetCurrentLanguageText(name, false);
                namelab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteFields.security_name, dic, FieldValueColor.ReferenceLevel));
                _securityName = name;
            }
            if (dic.ContainsKey(QuoteFields.latest))
            {
                pricelab.Content = Languages.GetCurrentLanguageText(FieldConvertToString(security, dic[QuoteFields.latest].ValueAsDouble()), false);
                pricelab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteFields.latest, dic, FieldValueColor.RiseFall));
            }
            if (dic.ContainsKey(QuoteFields.rise_amount))
            {
                riseamoutlab.Content = Languages.GetCurrentLanguageText(FieldConvertToString(security, dic[QuoteFields.rise_amount].ValueAsDouble()), false);
                riseamoutlab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteFields.rise_amount, dic, FieldValueColor.Data));
            }
            if (dic.ContainsKey(QuoteFields.rise_percentage))
            {
                var risep = Languages.GetCurrentLanguageText(FieldConvertToString(security, dic[QuoteFields.rise_percentage].ValueAsDouble(), 2), false);
                // The placeholder stays bare, while a value such as "1.23" is shown as "1.23%".
                riseperclab.Content = risep == "--" ? risep : risep + "%";
                riseperclab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteFields.rise_percentage, dic, FieldValueColor.Data));
                // result is the boxed rise percentage and is converted through ValueAsDouble, as
                // for the text above.
                dic.TryGetValue(QuoteFields.rise_percentage, out var result);
                SetArrow(result.ValueAsDouble());
            }
        }
        /// <summary>
        /// Handlers are always removed first, so repeated calls never attach them twice; with true
        /// they are attached once again.
        /// </summary>
        private void BindMarkEvent(bool value)
        {
            PluginHelps.MarkManager.AllMarkChanged -= AllMarkChanged;
            PluginHelps.MarkManager.MarkChanged -= MarkChanged;
            PluginHelps.StickyNoteManager.StickyNoteChanged -= MarkChanged;
            if (value)
            {
                PluginHelps.MarkManager.AllMarkChanged += AllMarkChanged;
                PluginHelps.MarkManager.MarkChanged += MarkChanged;
                PluginHelps.StickyNoteManager.StickyNoteChanged += MarkChanged;
            }
        }
        private void AllMarkChanged()
        {
            UpdateNumberOrTextMark();
        }
        private void MarkChanged(IReadOnlyList<Security> codes)
        {
            UpdateNumberOrTextMark();
        }

        /// <summary>
        /// Visibility is checked before the request and again after the await, because the control
        /// may be hidden while the request is pending, and its results are then dropped.
        /// </summary>
        public async override void StartDataFeed()
        {

            if (IsVisible == false)
                return;
            BindMarkEvent(true);
            var datas = await NewProtocol.DataCenter.RequestRealtimeV2(security, fields, "");
            if (IsVisible == false)
                return;
            UpdateNumberOrTextMark();
            // The reply is keyed by security; if it has no entry for this security, no labels
            // change and no push job is started.
            RealtimeReplyData datadic = new RealtimeReplyData(datas, _req_field);

            if (datadic.data.TryGetValue(security, out var securitydic))
            {
                DoneUI(securitydic);
                DoSubPushJob();
            }

        }
        DataPushJob? Push_job
        {
            set
            {
                if (_push_job != null)
                {
                    _push_job.Stop();
                    _push_job = null;
                }
                _push_job = value;
            }
            get { return _push_job; }
        }
        void DoSubPushJob()
        {
            // Entries 1 to 3 are subscribed, skipping the name: with the default list these are
            // latest, rise amount and rise percentage. The list needs at least four entries,
            // otherwise GetRange throws.
            Push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(security, fields.ToList().GetRange(1, 3));

            Push_job.Pushed += Push_job_Pushed;

        }
        private void Push_job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            // Pushes for other securities are ignored before any parsing.
            if (!(data_response as DataResponseV2).AsPushChanged().ContainsKey(security))
                return;
            Api.Quotes.GenericSubscribePushData arg = new Api.Quotes.GenericSubscribePushData(data_response as DataResponseV2, _req_field);
            var item = arg.find_data_by_security(security);
            if (item == null)
            {
                return;
            }
            // Push events can arrive off the UI thread, so the label update is marshalled to the
            // dispatcher and marked as pushed so the name is kept.
            Dispatcher.Invoke(() =>
            {
                DoneUI(item, true);
            });
        }
        /// <summary>
        /// Stops the push job and detaches the mark handlers; the list-setting and self-stock
        /// subscriptions are handled elsewhere.
        /// </summary>
        public override void StopDataFeed()
        {
            Push_job?.Stop();
            Push_job = null;
            BindMarkEvent(false);
        }

        public override void MarketChanged(string market)
        {
        }

        internal override void ChartBarBase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The property name is compared without regard to case; starting the feed again
            // replaces the old push job through the Push_job setter.
            if (e.PropertyName.ToLower() == nameof(security).ToLower())
            {
                StartDataFeed();
            }
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (IsVisible)
            {
                // The restart runs only while visible, like the list-setting handler.
                RestartDataFeed();
            }
        }

        #endregion
        #region IDisposable

        /// <summary>
        /// Keeps repeated Dispose calls from unsubscribing and stopping the feed a second time.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The self-stock handler is detached here, and StopDataFeed releases the feed and mark
        /// handlers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
                    StopDataFeed();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入 'Dispose(bool disposing)' 方法中
            Dispose(disposing: true);
            // Tells the runtime not to run a finalizer for this object, since cleanup has already
            // been done.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable
    }


}
