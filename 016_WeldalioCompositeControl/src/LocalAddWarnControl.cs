/*
 * A WPF panel for adding price alerts on one security. Text typed into MainTextbox runs an async
 * security search that fills a popup list. Picking an entry by mouse, by Enter in the text box or
 * by Enter in the list goes through on_result_item_click, which loads a realtime snapshot and
 * hands it to InitAddDialogData. That method shows the latest price and change, sets the latest
 * and base prices in _lastPrice and _closePrice, and pre-fills each alert row. Each row's
 * checkbox, text box and tip label share a condition-type key across three dictionaries, and the
 * label's bool Tag records whether the row's input is valid. OnAddBtnClick reads those flags and
 * turns every valid checked row into an alert.
 */
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;


using static System.FormattableString;
using WarpDataModel = Weldalio.Sdk.Warn.WarnDataModel;
using CondType = Weldalio.Interface.WarnCondType;

using Console = global::System.Console;
using Weldalio.Sdk.Warn;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.DataCenterWrap;

using Weldalio.Sdk;
using Weldalio.Core.DataModel;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// All controls are built in code. The constructor must call InitIputMainTextBox before
    /// InitView, because the first replaces MainTextbox and the second docks whatever MainTextbox
    /// holds at that moment. In the other order, the handlers would be wired to a box that is not
    /// on screen.
    /// </summary>
    public class LocalAddWarnControl : DockPanel
    {
        /// <summary>
        /// Not assigned here and must be set by whoever hosts the control. Cancel and a successful
        /// add both close it, and the mode button passes it to the notice-style dialog.
        /// </summary>
        public Weldalio.UI.Controls.WeldalioWindow OwnerWindow;
        /// <summary>
        /// Price of the loaded security, written by InitAddDialogData and read by the UpPrice and
        /// DownPrice validators. It is 0 until a snapshot has been accepted.
        /// </summary>
        private double _lastPrice;
        /// <summary>
        /// Base price used for the change percentages: prev_close, or the settlement or open price,
        /// depending on market and rise mode. The percentage validators turn entered percents into
        /// prices with it.
        /// </summary>
        private double _closePrice;
        /// <summary>
        /// InitView replaces both value labels with new instances before adding them to the layout,
        /// so the instances created here are never shown.
        /// </summary>
        private Label _labZxjValue = new Label();
        private Label _lblZdfValue = new Label();
        /// <summary>
        /// Public so the host can reach it. InitIputMainTextBox replaces this initial instance and
        /// wires the search handlers to the replacement.
        /// </summary>
        public TextBoxHotKeyControl MainTextbox = new TextBoxHotKeyControl();
        /// <summary>
        /// The popup hosts the suggestion list under the search box. Its placement and content are
        /// set in InitIputMainTextBox.
        /// </summary>
        private TopMostPopup _popup = new TopMostPopup(allowsPenetration: true)
        {
            IsActiovePop = false,
            Topmost = false,
            AllowsTransparency = false
        };
        /// <summary>
        /// A max height of 210 makes long result lists scroll inside the popup instead of growing
        /// it.
        /// </summary>
        private ListBoxHotKeyControl _optionListbox = new ListBoxHotKeyControl
        {
            MaxHeight = 210,
            BorderThickness = new Thickness(1)
        };
        /// <summary>
        /// Stays BadSecurity until a snapshot passes every field check in InitAddDialogData. The
        /// price boxes read their decimal count from it when InitView builds them, so that count is
        /// reapplied once a real security is loaded.
        /// </summary>
        private Security _curSeccurity = Security.BadSecurity;
        /// <summary>
        /// The trimmed display name, copied into every alert model built on submit.
        /// </summary>
        private string _codeName = String.Empty;
        /// <summary>
        /// A fraction added beyond the day's high and low change when the percentage rows are
        /// pre-filled. After the ×100 for display, 0.0001 becomes a margin of 0.01 percentage
        /// points.
        /// </summary>
        private double _step = 0.0001;

        /// <summary>
        /// These three maps are filled together by MakeAddWarnItemPanel under the same
        /// condition-type key, so a key present in one is present in all. Each label's Tag holds a
        /// bool: true means the row's current input is valid.
        /// </summary>
        Dictionary<CondType, CheckBox> _addWarnCheckBox = new Dictionary<CondType, CheckBox>();
        Dictionary<CondType, TextBox> _addWarnTextBox = new Dictionary<CondType, TextBox>();
        Dictionary<CondType, Label> _addWarnLabel = new Dictionary<CondType, Label>();

        /// <summary>
        /// Shows how many value rows are checked and how many alerts can still be added.
        /// SetAvaliableText refreshes it.
        /// </summary>
        private TextBlock _tbAvaliableCount = new TextBlock();
        public LocalAddWarnControl()
        {
            // The search box has to exist with its handlers before InitView puts it into the top
            // panel.
            InitIputMainTextBox();

            InitView();

            // Checks whether even one more alert would exceed the limit. The panel is still built
            // and shown; the user only gets a warning tip.
            if (AppService.GetService<IWarnManagerService>().IsOverCountLimit(1))
            {
                MessageTipWindowShow.GlobalTipShow("可添加预警数量不足", TipIconKeys.Warning, null);
            }
        }

        /// <summary>
        /// Sets up the search box and the suggestion popup. The popup opens below the box, and
        /// because StaysOpen is false it closes when the user clicks elsewhere.
        /// </summary>
        private void InitIputMainTextBox()
        {
            _optionListbox.SetForegroundKey(BrushKeys.C2);
            MainTextbox = new TextBoxHotKeyControl()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = 150,
                VerticalAlignment = VerticalAlignment.Center
            };

            // Typed codes are forced to upper case, so the search query and the text compared in
            // query_and_fill_options are both upper case.
            MainTextbox.CharacterCasing = CharacterCasing.Upper;
            MainTextbox.TextWrapping = TextWrapping.Wrap;
            MainTextbox.PreviewKeyDownAction += Main_textbox_PreviewKeyDownAction;

            MainTextbox.TextChanged += on_text_change;
            MainTextbox.GotFocus += on_got_focus;

            _popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            _popup.StaysOpen = false;
            _popup.Child = _optionListbox;
            _popup.PlacementTarget = MainTextbox;
            // Each time the popup opens, the first entry is painted red to mark it as the target
            // of Enter in the search box.
            _popup.Opened += (sender, e) =>
            {
                if (_optionListbox.Items.Count > 0)
                {
                    if (_optionListbox.Items[0] is ListBoxItem lbi)
                    {
                        lbi.Background = Brushes.Red;
                    }
                }
            };
            _optionListbox.SetBorderBrushKey(BrushKeys.L3);
            // Selecting the first entry on load gives the list's own Enter handler a SelectedItem
            // to act on, even before the user moves the selection.
            _optionListbox.Loaded += (sender, e) =>
            {
                if (_optionListbox.Items.Count > 0)
                {
                    _optionListbox.SelectedIndex = 0;
                }
            };
            _optionListbox.KeyDownAction += Option_listbox_KeyDownAction;
        }

        /// <summary>
        /// Keyboard routing for the search box. It acts only while the box has focus: Down moves
        /// into the list, Enter picks the first suggestion, and typing keys keep focus in the box.
        /// </summary>
        void Main_textbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (MainTextbox.IsFocused)
            {
                // down key
                if (e.Key == Key.Down)
                {
                    // The first entry's highlight is removed so only the list selection marks it.
                    // Focus then moves to the list, and a synthetic Down is raised there so the
                    // selection advances as if the user had pressed Down inside the list.
                    if (_optionListbox.Items.Count > 0)
                    {
                        if (_optionListbox.Items[0] is ListBoxItem lbi)
                        {
                            lbi.Background = null;
                        }
                        _optionListbox.Focus();
                        // The timestamp is 0. RoutedEvent has to be set to KeyDownEvent, because
                        // RaiseEvent needs to know which routed event it is raising.
                        var eve = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource,
                            0, Key.Down)
                        {
                            RoutedEvent = KeyDownEvent
                        };
                        _optionListbox.RaiseEvent(eve);
                    }
                }
                else if (e.Key == Key.Enter)
                {
                    // Enter in the search box takes the first entry of the visible list, not the
                    // selected one. Entries whose content is not a WarnKeyboardElfItem are
                    // ignored.
                    if (_optionListbox.IsVisible)
                    {
                        if (_optionListbox.Items.Count > 0)
                        {
                            if (_optionListbox.Items[0] is ListBoxItem lbi)
                            {
                                if (lbi.Content is WarnKeyboardElfItem item)
                                {
                                    on_result_item_click(lbi.Content as WarnKeyboardElfItem);
                                    lbi.Focus();
                                }
                            }
                        }
                    }
                }
                else if (e.Key == Key.ImeProcessed)
                {
                    // While an IME is composing, the real key arrives in ImeProcessedKey. The same
                    // set of letter, digit, numpad, Back, Enter and Delete keys is checked there
                    // as in the plain branch below.
                    if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z)
                        || (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)
                        || e.ImeProcessedKey.IsNumPad()
                        || e.ImeProcessedKey == Key.Back
                        || e.ImeProcessedKey == Key.Enter
                        || e.ImeProcessedKey == Key.Delete)
                    {
                        MainTextbox.Focus();
                    }
                }
                else if ((e.Key >= Key.A && e.Key <= Key.Z)
                    || (e.Key >= Key.D0 && e.Key <= Key.D9)
                    || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                    || e.Key == Key.Back
                    || e.Key == Key.Enter
                    || e.Key == Key.Delete)
                {
                    // Letters, digits, numpad digits and editing keys put focus back on the search
                    // box.
                    MainTextbox.Focus();
                }
            }
        }

        /// <summary>
        /// Each time the box gains focus, the search icon is swapped for the close icon through
        /// resource keys and the text is cleared. The TextChanged this raises sends no query,
        /// because the text is empty.
        /// </summary>
        void on_got_focus(object obj, RoutedEventArgs e)
        {
            MainTextbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            MainTextbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;

            MainTextbox.Text = "";
        }

        private void on_text_change(object obj, TextChangedEventArgs e)
        {
            // Blank text and the fixed hint string never start a query. Any other edit, including
            // text set by code, starts one.
            if (!string.IsNullOrWhiteSpace(MainTextbox.Text)
                && MainTextbox.Text != "输入代码/名称/拼音")
            {
                var text = MainTextbox.Text;
                query_and_fill_options(text);
            }
        }

        /// <summary>
        /// Responses are not ordered. A reply whose query no longer matches the text box is
        /// dropped, so an older reply cannot overwrite a newer list.
        /// </summary>
        private async void query_and_fill_options(string query_key)
        {
            // The awaited result is wrapped in CodeListReplyData before the staleness check below.
            var reply = new CodeListReplyData(await DataCenterWrap.RequestQuerySecuritiesV2(query_key));
            if (MainTextbox.Text != query_key) return;
            fill_options_from_code_list_items(reply);
        }

        /// <summary>
        /// Rebuilds the suggestion list from a search reply. Cloud-market codes are skipped, and so
        /// are foreign-futures codes that, after any leading '@' is trimmed, appear in the CME
        /// realtime dictionary.
        /// </summary>
        void fill_options_from_code_list_items(CodeListReplyData reply)
        {
            // The list is cleared first, so an empty reply leaves it empty. The early return then
            // leaves the popup in whatever open state it already had.
            _optionListbox.Items.Clear();
            if (reply.data.Count == 0) return;
            int index = 0;
            foreach (var code_item in reply.data)
            {
                var option_stock = new WarnKeyboardElfItem()
                {
                    code_item = code_item
                };
                // The handler is on the item content, so a click anywhere on a suggestion selects
                // it without the list getting involved.
                option_stock.MouseLeftButtonDown += Option_item_PreviewMouseLeftButtonDown;

                var option_item = new ListBoxItem
                {
                    Content = option_stock
                };

                var market = Market.Parse(code_item.market_str);
                if (WarnHelper.IsCloudMarket(market))
                    continue;
                if( market.Equals(Markets.ForeignFutures) && CMERealtimeSecurity.Instance.DicCodeMarket.ContainsKey(code_item.code.TrimStart('@')))
                        continue;
                    _optionListbox.Items.Add(option_item);
                    // index counts only entries actually added. If the reply is [cloud code, A,
                    // B], A gets the T3 highlight even though it was second in the reply.
                    if (index == 0)
                    {
                        option_item.SetBackgroundKey(BrushKeys.T3);
                    }
                    index++;
                
            }
            // The popup opens for any non-empty reply, whether or not any entries survived the
            // filters.
            if (!_popup.IsOpen)
            {
                _popup.IsOpen = true;
            }
        }

        // 预警浮层--输入框下拉推荐代码点击事件设置
        private void Option_item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            on_result_item_click(sender as WarnKeyboardElfItem);
        }

        /// <summary>
        /// Enter inside the list acts on the selected entry, unlike Enter in the search box, which
        /// always takes the first entry. Nothing happens when no entry is selected.
        /// </summary>
        void Option_listbox_KeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                object obj = _optionListbox.SelectedItem;
                if (obj == null) return;

                var option_item = obj as ListBoxItem;
                on_result_item_click(option_item?.Content as WarnKeyboardElfItem);
            }
        }

        /// <summary>
        /// Loads the realtime fields in WarnHelper.list_fields for the chosen code and passes the
        /// reply to InitAddDialogData. The method is async void, so exceptions are caught and
        /// logged here instead of escaping to the dispatcher. An empty reply leaves the panel
        /// unchanged.
        /// </summary>
        public async void on_result_item_click(WarnKeyboardElfItem option_item)
        {
            try
            {
                if (option_item == null) return;

                // The popup closes before the await, so the suggestions disappear right away, even
                // if the request later fails.
                _popup.IsOpen = false;

                Security sec = new Security(option_item.code_item.market_str, option_item.code_item.code);

                var resp = await DataCenterWrap.RequestRealtimeV2(sec, WarnHelper.list_fields);

                var replay = new RealtimeReplyData(resp, WarnHelper.list_fields);
                // resp is reset only after RealtimeReplyData has been built from it.
                resp.Reset();
                if (replay.data.Count == 0)
                {
                    return;
                }
                InitAddDialogData(replay, sec);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "StockWarn.on_result_item_click");
            }
        }

        //添加时一次性全部传入用户想要预警的code的快照信息
        public void InitAddDialogData(RealtimeReplyData replay, Security sec)
        {
            if (!replay.data.ContainsKey(sec)) return;// 该code非预警品种需要直接返回。
            Dictionary<Field, object> vs_dict_src = replay.data[sec];
            // The eight fields checked here are all read further down without another check. If
            // the security is missing from the reply or any field is absent, the method returns
            // without touching the panel or the stored prices.
            if (!vs_dict_src.ContainsKey(QuoteFields.security_name)) return;
            if (!vs_dict_src.ContainsKey(QuoteFields.latest)) return;
            if (!vs_dict_src.ContainsKey(QuoteFields.prev_close)) return;
            if (!vs_dict_src.ContainsKey(QuoteFields.rise_percentage)) return;
            if (!vs_dict_src.ContainsKey(QuoteFields.high)) return;
            if (!vs_dict_src.ContainsKey(QuoteFields.low)) return;
            if (!vs_dict_src.ContainsKey(QuoteFields.BLOCK_ACCER)) return;
            if (!vs_dict_src.ContainsKey(QuoteFields.open)) return;
            // Every label is reset to valid only once all required fields are present, so a
            // rejected security leaves the validation state as it was.
            init_Dictionary_controls();

            string codeName = string.Empty;
            double lastPrice = 0;  // 最新价
            double closePrice = 0; // 昨结
            double zdf = 0; //涨跌幅
            double gaojia = 0;
            double dijia = 0;
            double weicha = 0;

            codeName = vs_dict_src[QuoteFields.security_name].ValueAsString();
            // For a DIY arbitrage market, the name comes from the contract manager instead of the
            // snapshot. A null Name becomes an empty string.
            if (sec.Market.IsDiyArbitrageMarket())
            {
                codeName = Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.TryGetDiyArbitrageContract(sec).Name ?? "";
            }
            lastPrice = vs_dict_src[QuoteFields.latest].ValueAsDouble();
            _lastPrice = lastPrice;
            closePrice = vs_dict_src[QuoteFields.prev_close].ValueAsDouble();
            _closePrice = closePrice;
            // Chooses the base price. If pre_settlement is present and not NaN, non-home futures
            // use it outright. Home futures and options use it in PreSettlement mode, or the open
            // price in OpenPrice mode. In every other case prev_close stays. For example, home
            // futures in OpenPrice mode with a NaN open keep prev_close.
            if (vs_dict_src.ContainsKey(QuoteFields.pre_settlement))
            {
                var settlement = vs_dict_src[QuoteFields.pre_settlement].ValueAsDouble();
                if (!double.IsNaN(settlement))
                {
                    //非国内期货使用昨结价
                    if (sec.Market.IsNotHomeFutures())
                    {
                        _closePrice = settlement;
                        closePrice = settlement;
                    }
                    else if (RiseType.ShowRiseType == RiseType.RiseFallModeType.PreSettlement
                        && (sec.Market.IsHomeFutures() || sec.Market.IsOption()))
                    {
                        _closePrice = settlement;
                        closePrice = settlement;
                    }
                    else if (RiseType.ShowRiseType == RiseType.RiseFallModeType.OpenPrice
                        && (sec.Market.IsHomeFutures() || sec.Market.IsOption()))
                    {
                        // Reading open here cannot fail on the key, because the field was required
                        // above.
                        double val = vs_dict_src[QuoteFields.open].ValueAsDouble();
                        if (!double.IsNaN(val))
                        {
                            _closePrice = val;
                            closePrice = val;
                        }
                    }
                }
            }
            zdf = vs_dict_src[QuoteFields.rise_percentage].ValueAsDouble();
            gaojia = vs_dict_src[QuoteFields.high].ValueAsDouble();
            dijia = vs_dict_src[QuoteFields.low].ValueAsDouble();
            weicha = vs_dict_src[QuoteFields.BLOCK_ACCER].ValueAsDouble();
            _codeName = codeName.Trim();
            _curSeccurity = sec;

            // The text shows the code and name, or only the name for DIY arbitrage. Assigning
            // MainTextbox.Text raises TextChanged, so on_text_change also sends a search for this
            // display string.
            var codeTxt = sec.Code + " " + codeName;
            if (sec.Market.IsDiyArbitrageMarket())
            {
                codeTxt = codeName;
            }

            MainTextbox.Text = codeTxt;
            // The Tag carries the security and its untrimmed name for whoever reads the search box
            // later.
            MainTextbox.Tag = new WarnTag(sec, codeName);

            // These are the high and low as fractions of the base price. With base 10, high 10.5
            // and low 9.8, they are 0.05 and -0.02. The defaults for the percentage rows below are
            // built from them.
            double gaojiaChg = (gaojia - closePrice) / closePrice;
            double dijiaChg = (dijia - closePrice) / closePrice;
            if (lastPrice > closePrice)
            {
                _labZxjValue.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (lastPrice == closePrice)
            {
                _labZxjValue.SetForegroundKey(BrushKeys.DataUnchanged);
            }
            else
            {
                _labZxjValue.SetForegroundKey(BrushKeys.DataFall);
            }
            // The color follows the sign of the change. The value below is shown as an absolute
            // number, so the sign is visible only through the color.
            if (zdf > 0)
            {
                _lblZdfValue.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (zdf == 0)
            {
                _lblZdfValue.SetForegroundKey(BrushKeys.DataUnchanged);
            }
            else
            {
                _lblZdfValue.SetForegroundKey(BrushKeys.DataFall);
            }

            // Builds the display format and the minimum price step from the security's decimal
            // count. For 2 decimals the format is "F2", decimal_mult is 100 and step is 0.01.
            var decimal_fmt = CodeDecimalHelper.GetCodeDecimal(sec);
            var str_decimal_fmt = Invariant($"F{decimal_fmt}");

            var decimal_mult = 1.0;
            for (uint i = 0; i < decimal_fmt; i++)
            {
                decimal_mult *= 10.0;
            }
            double step = 1.0 / decimal_mult;
            _labZxjValue.Content = lastPrice.ToString(str_decimal_fmt);
            _lblZdfValue.Content = Math.Abs(zdf).ToString("F2") + WarnHelper.StrPresent;

            // A NaN latest price makes every comparison above false, so the labels would otherwise
            // keep the fall color. Here they are reset to unchanged and "--", every input is
            // disabled, and the method stops before any defaults are written.
            if (double.IsNaN(lastPrice))
            {
                _lblZdfValue.SetForegroundKey(BrushKeys.DataUnchanged);
                _labZxjValue.SetForegroundKey(BrushKeys.DataUnchanged);
                _labZxjValue.Content = "--";
                _lblZdfValue.Content = "--";
                foreach (var vs in _addWarnTextBox)
                {
                    vs.Value.IsEnabled = false;
                }
                foreach (var vs in _addWarnCheckBox)
                {
                    vs.Value.IsEnabled = false;
                }
                return;
            }
            foreach (var vs in _addWarnTextBox)
            {
                vs.Value.IsEnabled = true;
            }
            foreach (var vs in _addWarnCheckBox)
            {
                vs.Value.IsEnabled = true;
            }

            // The default up-price is one step above the latest price. With a latest price of
            // 12.34 and a step of 0.01, it is 12.35, and upper_Percentage is about 0.00081, shown
            // as 0.08.
            double upper = lastPrice + step;
            double upper_Percentage = (upper - lastPrice) / lastPrice;
            // The price boxes were built while _curSeccurity was still BadSecurity, so their
            // allowed decimals are reapplied for the loaded security.
            if (_addWarnTextBox[CondType.UpPrice] is FlightDoubleOnlyTextBoxSpin desktop_Up_perent_textbox)
            {
                desktop_Up_perent_textbox.MaxDecimalNumber = (int)CodeDecimalHelper.GetCodeDecimal(_curSeccurity);
            }
            // Setting Text runs the UpPrice validator, which marks the row valid because the value
            // is not below _lastPrice. The label assignment on the next line then replaces the
            // validator's tip text.
            _addWarnTextBox[CondType.UpPrice].Text = upper.ToString(str_decimal_fmt);
            _addWarnLabel[CondType.UpPrice].Content = WarnHelper.GetWarnTypeTipText(CondType.UpPrice) + (upper_Percentage * 100).ToString("F2") + WarnHelper.StrPresent;

            if (_addWarnTextBox[CondType.DownPrice] is FlightDoubleOnlyTextBoxSpin desktop_Down_perent_textbox)
            {
                desktop_Down_perent_textbox.MaxDecimalNumber = (int)CodeDecimalHelper.GetCodeDecimal(_curSeccurity);
            }
            // The default down-price is one step below the latest price. Setting Text runs the
            // DownPrice validator, which marks the row valid.
            double lower = lastPrice - step;
            _addWarnTextBox[CondType.DownPrice].Text = lower.ToString(str_decimal_fmt);
            _addWarnLabel[CondType.DownPrice].Content = WarnHelper.GetWarnTypeTipText(CondType.DownPrice) + (upper_Percentage * 100).ToString("F2") + WarnHelper.StrPresent;

            // The percentage defaults sit just beyond the day's range on each side that moved away
            // from the base price; a side that did not move gets only _step. With changes of 0.05
            // and -0.02, the tips are 0.0501 and -0.0201, shown as 5.01 and 2.01. With base 10,
            // the labels then show 10.50 and 9.80.
            double gaojiatip = 0;
            double dijiatip = 0;
            if (gaojiaChg > 0 && dijiaChg > 0)
            {
                gaojiatip = gaojiaChg + _step;
                dijiatip = _step;
            }
            else if (gaojiaChg < 0 && dijiaChg < 0)
            {
                gaojiatip = _step;
                dijiatip = dijiaChg - _step;
            }
            else if (gaojiaChg > 0 && dijiaChg < 0)
            {
                gaojiatip = gaojiaChg + _step;
                dijiatip = dijiaChg - _step;
            }
            else
            {
                gaojiatip = _step;
                dijiatip = _step;
            }
            // The boxes take absolute percents. Setting them runs the percentage validators, which
            // mark both rows valid because the values are not zero.
            _addWarnTextBox[CondType.UpHavePercent].Text = Math.Abs(gaojiatip * 100).ToString("F2");
            _addWarnTextBox[CondType.DownHavePercent].Text = Math.Abs(dijiatip * 100).ToString("F2");

            _addWarnLabel[CondType.UpHavePercent].Content = WarnHelper.GetWarnTypeTipText(CondType.UpHavePercent) + (closePrice * (1 + gaojiatip)).ToString("F2");
            _addWarnLabel[CondType.DownHavePercent].Content = WarnHelper.GetWarnTypeTipText(CondType.DownHavePercent) + (closePrice * (1 + dijiatip)).ToString("F2");

            // Default thresholds for the high and low rows come from weicha, with 0.01 added on
            // the side it points to. A weicha of 0.35 gives 0.36 and 0.01; a weicha of -0.2 gives
            // 0.01 and 0.21.
            if (weicha > 0)
            {
                _addWarnTextBox[CondType.DownGaojiaPercent].Text = Math.Abs(weicha + 0.01).ToString("F2");
                _addWarnTextBox[CondType.DownDijiaPercent].Text = Math.Abs(0.01).ToString("F2");
            }
            else if (weicha < 0)
            {
                _addWarnTextBox[CondType.DownGaojiaPercent].Text = Math.Abs(0.01).ToString("F2");
                _addWarnTextBox[CondType.DownDijiaPercent].Text = Math.Abs(weicha - 0.01).ToString("F2");
            }
            else
            {
                _addWarnTextBox[CondType.DownGaojiaPercent].Text = Math.Abs(0.01).ToString("F2");
                _addWarnTextBox[CondType.DownDijiaPercent].Text = Math.Abs(0.01).ToString("F2");
            }
            // The validators for these two rows leave the tip empty on valid input anyway.
            // Clearing the labels here also covers the case where the text did not change.
            _addWarnLabel[CondType.DownGaojiaPercent].Content = "";
            _addWarnLabel[CondType.DownDijiaPercent].Content = "";
        }

        /// <summary>
        /// Marks every tip label valid and resets its color, but leaves its text. InitAddDialogData
        /// calls this only after a snapshot has passed every field check.
        /// </summary>
        public void init_Dictionary_controls()
        {
            foreach (var v in _addWarnLabel)
            {
                v.Value.Tag = true;
                v.Value.SetForegroundKey(BrushKeys.C2);
            }
        }

        /// <summary>
        /// The bordered grid fills the panel above a bottom strip that holds the count, OK and
        /// Cancel. Grid rows: 0 holds the search box and price labels, 1 holds the alert rows, 2
        /// holds the mode button, and 3 is spacing. The split line spans rows 0 and 1 and sits 50
        /// px down.
        /// </summary>
        private void InitView()
        {
            LastChildFill = true;
            Margin = new Thickness(15, 15, 15, 5);
            Focusable = true;
            //添加页面
            var mainBorder = new Border
            {
                BorderThickness = new Thickness(1),
            };
            mainBorder.SetBorderBrushKey(BrushKeys.F1);

            var contentGrid = new Grid();
            contentGrid.Focusable = true;

            var topPan = new DockPanel()
            {
                Margin = new Thickness(10, 10, 0, 0)
            };
            var splitLine = new Rectangle
            {
                VerticalAlignment = VerticalAlignment.Top,
                Height = 1,
                Width = 412,
                Margin = new Thickness(10, 50, 10, 0),
            };
            splitLine.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.F1);
            var addPan = new DockPanel()
            {
                Margin = new Thickness(10, 30, 0, 0)
            };
            //下边button
            var bottomPan = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 20, 0),
            };

            var okcancelPan = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 5, 0, 0),
                Focusable = true,
                LastChildFill = false
            };

            Grid.SetRow(topPan, 0);
            Grid.SetRow(splitLine, 0);
            Grid.SetRowSpan(splitLine, 2);
            Grid.SetRow(addPan, 1);
            Grid.SetRow(bottomPan, 2);

            mainBorder.Child = contentGrid;
            DockPanel.SetDock(contentGrid, Dock.Top);
            DockPanel.SetDock(okcancelPan, Dock.Bottom);
            // The bottom strip is added first so it docks to the bottom. The border is added last,
            // so LastChildFill makes it take the remaining space.
            Children.Add(okcancelPan);
            Children.Add(mainBorder);

            for (int i = 0; i < 4; i++)
            {
                var rd = new RowDefinition();
                if (i == 0)
                {
                    // Row 0 is the only star row and takes the height left over. For row 1, an
                    // Auto GridLength ignores its 50, and the row sizes to the alert rows.
                    rd.Height = new GridLength(50, GridUnitType.Star);
                }
                else if (i == 1)
                {
                    rd.Height = new GridLength(50, GridUnitType.Auto);
                }
                else if (i == 2)
                {
                    rd.Height = new GridLength(25);
                }
                else
                {
                    rd.Height = new GridLength(15);
                }
                contentGrid.RowDefinitions.Add(rd);
            }

            contentGrid.Children.Add(topPan);
            contentGrid.Children.Add(splitLine);
            contentGrid.Children.Add(addPan);
            contentGrid.Children.Add(bottomPan);

            Label codeheader = new Label() { Margin = new Thickness(15, 0, 0, 0) };
            codeheader.SetUIText("StockWarn.LatestPrice");
            _labZxjValue = new Label()
            {
                Content = ""
            };
            Label zdfheader = new Label() { Margin = new Thickness(15, 0, 0, 0) };
            zdfheader.SetUIText("StockWarn.RiseFallWave");
            _lblZdfValue = new Label()
            {
                Content = ""
            };

            DockPanel.SetDock(MainTextbox, Dock.Left);
            DockPanel.SetDock(codeheader, Dock.Left);
            DockPanel.SetDock(_labZxjValue, Dock.Left);
            DockPanel.SetDock(zdfheader, Dock.Left);
            DockPanel.SetDock(_lblZdfValue, Dock.Left);

            topPan.Children.Add(MainTextbox);
            topPan.Children.Add(codeheader);
            topPan.Children.Add(_labZxjValue);
            topPan.Children.Add(zdfheader);
            topPan.Children.Add(_lblZdfValue);

            // MakeAddWarnItemPanel uses Dictionary.Add, which throws on a duplicate key, so the
            // maps are emptied before the rows are built.
            _addWarnCheckBox.Clear();
            _addWarnTextBox.Clear();
            _addWarnLabel.Clear();
            // The six value rows have a text box and a unit. The auction and report rows are bare
            // checkboxes. The report row is collapsed but is still registered in all three maps,
            // so OnAddBtnClick iterates over it too.
            var panUp = MakeAddWarnItemPanel(CondType.UpPrice, WarnHelper.WarnTypeMap[CondType.UpPrice], WarnHelper.StrYuan, true, true);
            var panDown = MakeAddWarnItemPanel(CondType.DownPrice, WarnHelper.WarnTypeMap[CondType.DownPrice], WarnHelper.StrYuan, true, true);
            var panaddup = MakeAddWarnItemPanel(CondType.UpHavePercent, WarnHelper.WarnTypeMap[CondType.UpHavePercent], WarnHelper.StrPresent, true, true);
            var panadddown = MakeAddWarnItemPanel(CondType.DownHavePercent, WarnHelper.WarnTypeMap[CondType.DownHavePercent], WarnHelper.StrPresent, true, true);
            var pangaojia = MakeAddWarnItemPanel(CondType.DownGaojiaPercent, WarnHelper.WarnTypeMap[CondType.DownGaojiaPercent], WarnHelper.StrPresent, true, true);
            var pandijia = MakeAddWarnItemPanel(CondType.DownDijiaPercent, WarnHelper.WarnTypeMap[CondType.DownDijiaPercent], WarnHelper.StrPresent, true, true);
            var panjihe = MakeAddWarnItemPanel(CondType.CollectionBidding, "Common.SecurityBiddingEnsembleFuture", "", false, false);

            var reportPan = MakeAddWarnItemPanel(CondType.Report, "Warn.WarnType.ReportEtc", "", false, false);
            reportPan.Visibility = Visibility.Collapsed;

            DockPanel.SetDock(panUp, Dock.Top);
            DockPanel.SetDock(panDown, Dock.Top);
            DockPanel.SetDock(panaddup, Dock.Top);
            DockPanel.SetDock(panadddown, Dock.Top);
            DockPanel.SetDock(pangaojia, Dock.Top);
            DockPanel.SetDock(pandijia, Dock.Top);
            DockPanel.SetDock(reportPan, Dock.Top);
            DockPanel.SetDock(panjihe, Dock.Top);

            addPan.Children.Add(panUp);
            addPan.Children.Add(panDown);
            addPan.Children.Add(panaddup);
            addPan.Children.Add(panadddown);
            addPan.Children.Add(pangaojia);
            addPan.Children.Add(pandijia);
            addPan.Children.Add(reportPan);
            addPan.Children.Add(panjihe);



            var modelBtn = make_button("StockWarn.WarnMode");
            modelBtn.Click += (sender, e) =>
            {
                WarnControlManager.SetNoticeStyleDialog(OwnerWindow);
            };
            DockPanel.SetDock(modelBtn, Dock.Right);
            bottomPan.Children.Add(modelBtn);
            var buttonOk = new OkButton();

            var buttonCancel = new DialogButton()
            {
                Margin = new Thickness(20, 0, 0, 0)
            };
            buttonCancel.SetContentKey("Common.DialogCancel");
            buttonOk.Click += OnAddBtnClick;
            buttonCancel.Click += (sender, e) =>
            {
                OwnerWindow.Close();
            };

            var label = new TextBlock
            {
                Text = "已选："
            };
            label.SetForegroundKey(BrushKeys.C2);

            // Runs once the rows exist, so the count starts at 0. The auction checkbox may already
            // be checked from its stored flag, but it is not counted.
            SetAvaliableText();

            var sp = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            sp.Children.Add(label);
            sp.Children.Add(_tbAvaliableCount);

            DockPanel.SetDock(buttonOk, Dock.Right);
            DockPanel.SetDock(buttonCancel, Dock.Right);
            DockPanel.SetDock(sp, Dock.Left);

            // Both buttons dock to the right in insertion order, so Cancel ends up at the far
            // right with OK to its left. With LastChildFill false, the count panel on the left
            // does not stretch.
            okcancelPan.Children.Add(buttonCancel);
            okcancelPan.Children.Add(buttonOk);
            okcancelPan.Children.Add(sp);
        }

        /// <summary>
        /// Submits the checked rows in two passes. The first pass stops at the first checked row
        /// whose label is flagged invalid and blinks that label. The second pass builds one model
        /// per valid checked value row, checks the total against the limit, adds the alerts one by
        /// one and closes the window. Exceptions are logged and the window stays open.
        /// </summary>
        async void OnAddBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var vs in _addWarnCheckBox)
                {
                    var checkbox = vs.Value;
                    if (checkbox.IsChecked != null && (bool)checkbox.IsChecked)
                    {
                        var label = _addWarnLabel[vs.Key];
                        // Every label Tag is a bool, set by MakeAddWarnItemPanel or a validator,
                        // so this cast holds.
                        if (!(bool)label.Tag) //提示有红色的，就弹出提示框闪烁
                        {
                            label.Visibility = Visibility.Hidden;
                            // The label is hidden for 200 ms and then shown again. A
                            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the
                            // label can only be touched through Dispatcher.Invoke.
                            Timer timer = new Timer(200)
                            {
                                AutoReset = false
                            };
                            timer.Elapsed += (source, e1) =>
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    label.Visibility = Visibility.Visible;
                                });
                            };
                            timer.Start();
                            return;
                        }
                    }
                }
                List<WarpDataModel> models = new List<WarpDataModel>();

                foreach (var vs in _addWarnCheckBox)
                {
                    var checkbox = vs.Value;
                    var text = checkbox.Content.ToString();
                    // The auction row is recognized by a fixed substring of its checkbox text. Its
                    // checked state is only saved as the stored flag and never becomes an alert
                    // model.
                    if (text.Contains("集合竞价"))
                    {
                        ExtreWarnManger.instance.WriteKeyValue("is_jihejingjia_warn", checkbox.IsChecked == true ? "true" : "false");
                        continue;
                    }
                    if (!(checkbox.IsChecked != null && (bool)checkbox.IsChecked))
                    {
                        continue;
                    }
                    if (!(bool)_addWarnLabel[vs.Key].Tag)
                    {
                        continue;
                    }
                    var textbox = _addWarnTextBox[vs.Key];
                    // Each model takes the current security, the trimmed name, the row's condition
                    // type, the raw text of its box and the current notice-mode map.
                    var model = new WarpDataModel(_curSeccurity, _codeName, vs.Key, textbox.Text, WarnManager.Last_WarnModeMap, null);
                    models.Add(model);
                }
                // The limit is checked against the whole batch. If it would be exceeded, none of
                // the alerts are added and the window stays open.
                if (AppService.GetService<IWarnManagerService>().IsOverCountLimit(models.Count))
                {
                    MessageTipWindowShow.GlobalTipShow("可添加预警数量不足", TipIconKeys.Warning, null);
                    return;
                }

                // Alerts are added one at a time. If one call throws, the alerts already added
                // stay, the remaining ones are skipped and the window does not close.
                foreach (var item in models)
                {
                    await AppService.GetService<IWarnManagerService>().AddNewWarn(item.ToDto(), ImageType.Common);
                }

                this.OwnerWindow.Close();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "LocalAddWarnControl.OnAddBtnClick");
            }
        }

        /// <summary>
        /// Builds one alert row and registers its checkbox, box and tip label under the given type.
        /// The price types get a spin price box and the rest get a numeric box. A false textboxflag
        /// hides the box and widens the checkbox to 300. Validation lives in the TextChanged
        /// handlers attached below, in attachment order.
        /// </summary>
        private DockPanel MakeAddWarnItemPanel(CondType type, string headerKey, string unit, bool textboxflag = true, bool unitflag = true)
        {
            DockPanel sp = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, 5, 0, 0),
                Focusable = true
            };

            TextBox texbox;
            if (type == CondType.UpPrice || type == CondType.DownPrice)
            {
                texbox = MakePriceTextBox("", 70);
            }
            else
            {
                texbox = MakeTextBox("", 70, true);
            }
            texbox.Margin = new Thickness(0, -8, 0, 0);

            Label unitlbl = new Label()
            {
                Content = unit
            };
            Label tip_lab = new Label()
            {
                Margin = new Thickness(50, 0, 0, 0),
                Tag = true //默认提示正确的，没有问题
            };
            tip_lab.SetForegroundKey(BrushKeys.C2);



            // The condition type in Tag lets Checkbox_Click tell which row was clicked.
            CheckBox ck = new CheckBox() { Height = 25, Tag = type };
            ck.SetContentKey(headerKey);
            ck.Click += Checkbox_Click;

            _addWarnCheckBox.Add(type, ck);
            _addWarnTextBox.Add(type, texbox);
            _addWarnLabel.Add(type, tip_lab);

            ck.Width = 115;

            DockPanel.SetDock(ck, Dock.Left);
            DockPanel.SetDock(texbox, Dock.Left);
            DockPanel.SetDock(unitlbl, Dock.Left);
            DockPanel.SetDock(tip_lab, Dock.Left);

            sp.Children.Add(ck);
            sp.Children.Add(texbox);
            sp.Children.Add(unitlbl);
            sp.Children.Add(tip_lab);

            if (!textboxflag)
            {
                texbox.Visibility = Visibility.Collapsed;
            }
            if (!textboxflag)
            {
                ck.Width = 300;
            }
            if (!unitflag)
            {
                unitlbl.Visibility = Visibility.Collapsed;
            }

            // Runs for every row. Empty text marks the row invalid with the input-empty tip,
            // before any type-specific handler runs.
            texbox.TextChanged += (sender, e) =>
            {
                if (texbox.Text == "")
                {
                    tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.InputEmpty);
                    tip_lab.SetForegroundKey(BrushKeys.DataRise);
                    tip_lab.Tag = false;
                    return;
                }
            };
            if (type == CondType.CollectionBidding)
            {
                // The auction checkbox is restored from the stored flag, which OnAddBtnClick
                // writes back on every submit.
                ck.IsChecked = ExtreWarnManger.instance.GetKeyValue("is_jihejingjia_warn") == "true" ? true : false;
            }
            if (type == CondType.UpPrice)
            {
                // A price below _lastPrice is invalid. Otherwise the tip shows the rise as a
                // percent of _lastPrice: with a latest price of 10, entering 10.5 shows 5.00 and
                // entering 10 shows 0.00. Text that does not parse leaves the flag unchanged.
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double dbRtn))
                    {
                        if (dbRtn < _lastPrice)
                        {
                            tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.UpPriceError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                            return;
                        }
                        var val = (dbRtn - _lastPrice) / _lastPrice;
                        tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.UpPrice) + (val * 100).ToString("F2") + WarnHelper.StrPresent;
                        tip_lab.SetForegroundKey(BrushKeys.C2);
                        tip_lab.Tag = true;
                    }
                };
            }
            if (type == CondType.DownPrice)
            {
                // The mirror of the up check: a price above _lastPrice is invalid. With a latest
                // price of 10, entering 9.5 shows a 5.00 percent drop.
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double dbRtn))
                    {
                        if (dbRtn > _lastPrice)
                        {
                            tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.DownPriceError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                            return;
                        }
                        var val = (_lastPrice - dbRtn) / _lastPrice;
                        tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.DownPrice) + (val * 100).ToString("F2") + WarnHelper.StrPresent;
                        tip_lab.SetForegroundKey(BrushKeys.C2);
                        tip_lab.Tag = true;
                    }
                };

            }
            // Zero is invalid. Otherwise the tip shows the target price as base times (1 +
            // percent/100), so a base of 20 and an entry of 3 give 20.60. Text that does not parse
            // is cleared, and the empty-text handler then flags the row.
            if (type == CondType.UpHavePercent)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double vs))
                    {
                        if (vs == 0)
                        {
                            tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                            return;
                        }
                        var val = _closePrice * (1 + vs / 100);
                        tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.UpHavePercent) + val.ToString("F2");
                        tip_lab.SetForegroundKey(BrushKeys.C2);
                        tip_lab.Tag = true;
                        return;
                    }
                    texbox.Text = "";
                };

            }
            // The same rule applied downward: a base of 20 and an entry of 3 give 19.40.
            // Unparseable text is cleared in the same way.
            if (type == CondType.DownHavePercent)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double vs))
                    {
                        if (vs == 0)
                        {
                            tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                            return;
                        }
                        var dbRtn = _closePrice * (1 - vs / 100);
                        tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.DownHavePercent) + dbRtn.ToString("F2");
                        tip_lab.SetForegroundKey(BrushKeys.C2);
                        tip_lab.Tag = true;
                        return;
                    }
                    texbox.Text = "";
                };
            }
            // For the high and low rows, zero is invalid and any other number clears the tip.
            // Unparseable text is cleared.
            if (type == CondType.DownGaojiaPercent || type == CondType.DownDijiaPercent)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double vs))
                    {
                        if (vs == 0)
                        {
                            tip_lab.Content = WarnHelper.GetWarnTypeTipText(CondType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                            return;
                        }
                        tip_lab.Content = "";
                        tip_lab.SetForegroundKey(BrushKeys.C2);
                        tip_lab.Tag = true;
                        return;
                    }
                    texbox.Text = "";
                };
            }
            return sp;
        }

        /// <summary>
        /// Refreshes the selection count only for the six value rows. Clicks on the auction and
        /// report rows change nothing, because SetAvaliableText never counts the auction row.
        /// </summary>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            CondType type;
            if (cb != null && cb.Tag is CondType)
            {
                type = (CondType)cb.Tag;
            }
            else
            {
                return;
            }
            if (type != CondType.UpPrice && type != CondType.DownPrice && type != CondType.UpHavePercent && type != CondType.DownHavePercent && type != CondType.DownGaojiaPercent && type != CondType.DownDijiaPercent)
            {
                return;
            }
            SetAvaliableText();
        }

        //价格输入框
        private FlightDoubleOnlyTextBoxSpin MakePriceTextBox(string text, double width)
        {
            FlightDoubleOnlyTextBoxSpin tb = new FlightDoubleOnlyTextBoxSpin
            {
                Text = text,
                Width = width,
                Height = 25,
                SupportNegative = true,
                MaxLength = 10,
                IsShowUpDown = false,
                MaxDecimalNumber = (int)CodeDecimalHelper.GetCodeDecimal(_curSeccurity)
            };
            return tb;
        }

        //涨跌幅输入框
        private static TextBoxHotKeyControl MakeTextBox(string text, double width, bool lengthflag = true)
        {
            var tb = new DoubleTextBox
            {
                Text = text,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = width,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 23,
                BorderThickness = new Thickness(1)
            };
            if (lengthflag) tb.MaxLength = 7;
            return tb;
        }

        /// <summary>
        /// Creates a centered button whose content comes from a localized resource key.
        /// </summary>
        private static Button make_button(string contentKey)
        {
            var button = new Button
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            button.SetContentKey(contentKey);
            return button;
        }

        /// <summary>
        /// Shows the checked count followed by the remaining allowance, computed as available minus
        /// checked and floored at 0. With 5 available and 2 checked, it shows 2 and 3. With 7
        /// checked, it shows 7 and 0, and the text turns the rise color if IsOverCountLimit(7) is
        /// true.
        /// </summary>
        private void SetAvaliableText()
        {
            // Counts every checked row except the auction row, which is only persisted as a flag
            // and never saved as an alert.
            var count = this._addWarnCheckBox.Count(r => r.Key != CondType.CollectionBidding && r.Value.IsChecked.Value);

            if (AppService.GetService<IWarnManagerService>().IsOverCountLimit(count))
            {
                _tbAvaliableCount.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                _tbAvaliableCount.SetForegroundKey(BrushKeys.C2);
            }
            _tbAvaliableCount.Text = $"{count}（可选{Math.Max(0, AppService.GetService<IWarnManagerService>().GetAvaliableCount() - count)}）";
        }
    }
}
