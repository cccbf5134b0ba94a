/*
 * Drives a panel that describes one sector block: its name with its year-to-date change, an
 * introduction text, and a few leading stocks shown as tags. Setting Security to a block-type
 * security runs Update, which first tears down earlier timers and push subscriptions, then fetches
 * the block name and year-to-date figure, the top gainers and the introduction. Assigning a
 * changed LeadStocks list restarts the lead-stock timer, builds StockTagModel entries, adds
 * limit-up tags from a Telsatix request, rebuilds the tag collection and subscribes to realtime
 * pushes. From then on, pushes, two private timers and the shared GlobalTimers callback refresh
 * parts of Model while trading is open, until Stop ends them all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.DataApi;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UGC.Service;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Plugins
{
    public class BlockIntroductionViewModel : INotifyPropertyChanged, ITimerCallBackSettable
    {
        private BlockIntroductionModel                  _model                             = new BlockIntroductionModel();
        private MultiTagsCollectionViewModel            _multiTagsCollectionViewModel      = new MultiTagsCollectionViewModel();
        private List<StockTagModel>                     _stockTagModels                    = new List<StockTagModel>();
        private int                                     _leadStockCount                    = 3; //领涨股默认数量为3
        /// <summary>
        /// Passed to GlobalTimers.Registry in Update. It drives TimerElapedCallBack, which
        /// refetches the introduction.
        /// </summary>
        private int                                     _blockIntroductionTimerEllapsed    = 300;//5分钟
        /// <summary>
        /// Seconds between year-to-date refreshes. InitTimer multiplies this by 1000, so 8 becomes
        /// an 8000 ms interval.
        /// </summary>
        private int                                     _ytdTimerEllapsed                  = 8;
        /// <summary>
        /// Seconds between lead-stock list refreshes, converted to milliseconds the same way as the
        /// year-to-date interval.
        /// </summary>
        private int                                     _leadStocksTimerEllapsed           = 8;
        private System.Timers.Timer                     _requestLeadStocksTimer            = null;
        private System.Timers.Timer                     _requestYTDTimer                   = null;
        private Security                                _security                          = Security.BadSecurity;
        private string                                  _blockName                         = string.Empty;
        /// <summary>
        /// The current leading stocks of the block. Update clears this list in place, so the next
        /// LeadStocks assignment is compared against an empty list.
        /// </summary>
        private List<Security>                          _leadStocks                        = new List<Security>();
        /// <summary>
        /// Live realtime subscriptions for the lead stocks. Subscribe adds to this list and
        /// UnSubscribe empties it, both under a lock on the list, because timer and task threads
        /// can call them.
        /// </summary>
        private List<DataPushJob>                       _pushJobs                          = new List<DataPushJob>();
        private Action<object, string>                  _keyMouseEnterAction;
        private Action<object, string>                  _keyMouseLeaveAction;
        private Action<string>                          _keyMouseDownAction;

        /// <summary>
        /// The position of each pair in this list is the index the Telsatix response uses
        /// (value.Idx). Index 0 maps to RiseLimitType and index 1 to RiseLimitState, and the string
        /// is the requested index id.
        /// </summary>
        private List<(QuoteField, string)> _indices = new List<(QuoteField, string)>() {
                    (QuoteFields.RiseLimitType,"up_down_stock_limit_up_reason_type"),
                    (QuoteFields.RiseLimitState,"up_down_stock_boards_up_for_days"),
                };
        /// <summary>
        /// Fields subscribed for each lead stock. The same list is used to parse pushes, and it
        /// covers exactly the inputs LimitUpStateIsChanged and UpdateMultiTagsModel read.
        /// </summary>
        private List<QuoteField>                        _subFields   = new List<QuoteField>()
                                                    {
                                                        QuoteFields.rise_percentage,
                                                        QuoteFields.upperlim,
                                                        QuoteFields.latest,
                                                        QuoteFields.ask_price_1,
                                                        QuoteFields.stop_brand
                                                    };
        public      BlockIntroductionModel              Model
        {
            get { return _model; }
            set { _model = value; OnPropertyChanged(); }
        }

        public MultiTagsCollectionViewModel MultiTagsCollectionViewModel
        {
            get { return _multiTagsCollectionViewModel; }
            set { _multiTagsCollectionViewModel = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The setter raises PropertyChanged even when the list is equal. It restarts the timer and
        /// rebuilds the tags only when the sequence differs from the current one.
        /// </summary>
        public List<Security> LeadStocks
        {
            get { return _leadStocks; }
            set
            {
                if (!_leadStocks.SequenceEqual(value))
                {
                    _leadStocks = value;
                    // UpdateStockTagModel is started here without being awaited, so the setter
                    // returns before the tags are rebuilt.
                    InitLeadStocksTimer();
                    UpdateStockTagModel();
                }

                OnPropertyChanged();
            }
        }

        public Action<object, string> KeyMouseEnterAction
        {
            get => _keyMouseEnterAction;
            set
            {
                _keyMouseEnterAction = value;
                OnPropertyChanged();
            }
        }

        public Action<object, string> KeyMouseLeaveAction
        {
            get => _keyMouseLeaveAction;
            set
            {
                _keyMouseLeaveAction = value;
                OnPropertyChanged();
            }
        }

        public Action<string> KeyMouseDownAction
        {
            get => _keyMouseDownAction;
            set
            {
                _keyMouseDownAction = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Formats the security as "market:code". UpdateBlockIntroduction matches the response's
        /// Code against this string. It is empty while the security is null or bad.
        /// </summary>
        public string                                   SecurityCode
        {
            get
            {
                if (Security.IsNullOrBad(_security))
                {
                    return string.Empty;
                }
                else
                {
                    return $"{Security.Market.OldIdOrNewMarket}:{Security.Code}";
                }
            }

            
        }

        /// <summary>
        /// Replaces any previous lead-stock timer with a new one and attaches the refresh handler.
        /// Calling it again never leaves two timers firing.
        /// </summary>
        private void InitLeadStocksTimer()
        {

            InitTimer(ref _requestLeadStocksTimer, _leadStocksTimerEllapsed);
            _requestLeadStocksTimer.Elapsed += LeadStockRequestCallBack;
            _requestLeadStocksTimer.Start();
        }

        private void InitYTDTimer()
        {

            InitTimer(ref _requestYTDTimer, _ytdTimerEllapsed);
            _requestYTDTimer.Elapsed += YTDRequestCallBack;
            _requestYTDTimer.Start();
        }

        /// <summary>
        /// Stops and closes the old timer before creating the new one, so the caller's field always
        /// ends up holding a fresh, not yet started timer. The interval is given in seconds, for
        /// example 8 becomes 8000 ms.
        /// </summary>
        private void InitTimer(ref System.Timers.Timer timer, int ellapsed)
        {
            timer?.Stop();
            timer?.Close();
            timer = null;
            timer = new System.Timers.Timer(ellapsed * 1000);

        }

        /// <summary>
        /// Assignments are ignored unless the value is a valid block security. For an accepted
        /// value, SecurityCode and Security are both notified and a full Update is started without
        /// being awaited.
        /// </summary>
        public Security                                 Security
        {
            get { return _security; }
            set
            {
                if(value != Security.BadSecurity && IsRightSecurity(value))
                {
                    _security = value;
                    OnPropertyChanged(nameof(SecurityCode));
                    OnPropertyChanged();
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Takes the three font sizes from the theme's small font and sets the localized
        /// placeholder shown when no introduction is available.
        /// </summary>
        public BlockIntroductionViewModel()
        {
            Model.TitleFontSize = Theme.Fonts["FontSize.Small"];
            Model.BlockIntroductionFontSize = Theme.Fonts["FontSize.Small"];
            Model.LeadingStockFontSize = Theme.Fonts["FontSize.Small"];
            Model.BadIntroduction = Theme.Languages.GetCurrentLanguageText("暂无解析", true);
        }

        /// <summary>
        /// Detaches ParsePushData before stopping each job, so no push handled after this call
        /// reaches the view model through these jobs.
        /// </summary>
        internal void UnSubscribe()
        {
            lock (_pushJobs)
            {
                foreach (var job in _pushJobs)
                {
                    job.Pushed -= ParsePushData;
                    job.Stop();
                }
                _pushJobs.Clear();
            }
        }

        /// <summary>
        /// Expects UnSubscribe to run first, as it does in UpdateStockTagModel. Otherwise the new
        /// jobs are appended to the old ones and pushes are handled twice.
        /// </summary>
        private void Subscribe(List<Security> securities, List<QuoteField> fields)
        {
            var jobs = DataCenter.Current.SubscribeRealtimeV2(securities, fields);
            lock (_pushJobs)
            {
                foreach (var job in jobs)
                {
                    job.Pushed += ParsePushData;
                    _pushJobs.Add(job);
                }
            }
        }

        /// <summary>
        /// Realtime push handler. It runs off the UI thread, and only lead stocks that appear in
        /// the changed set of the push are processed.
        /// </summary>
        private void ParsePushData(DataPushJob pushJob, DataResponse data_response)
        {
            var mdata = data_response as DataResponseV2;

            var dict = mdata.AsPushChanged();
            foreach (var security in LeadStocks)
            {
                if (dict.ContainsKey(security))
                {
                    // Extracts this security's values for the subscribed fields from the push and
                    // hands them on without awaiting the returned task.
                    var latest_data = new GenericSubscribePushData(mdata, _subFields).find_data_by_security(security);
                    UpdateViewModelByPushData(latest_data, security);
                }
            }

        }

        /// <summary>
        /// Compares the pushed prices with the stored tag model. When any of them changed, it
        /// clears the matching UI tag's labels and restores them only if the stock now sits at
        /// limit-up. A stock that has left limit-up keeps no tags. The rise percentage is updated
        /// in every case.
        /// </summary>
        private async Task                          UpdateViewModelByPushData(Dictionary<Field, object> leadStocksData, Security security)
        {
            var model = _stockTagModels.FirstOrDefault(it => it.Security.Equals(security));
            if (model != null)
            {

                if (LimitUpStateIsChanged(ref model, leadStocksData))
                {
                    // A UI tag is matched by parsing its Extension string back into a Security and
                    // comparing it with the pushed security.
                    var updateViewModel = MultiTagsCollectionViewModel.MultiTagsCollection.FirstOrDefault(it => it != null &&
                    !string.IsNullOrEmpty(it.MultiTagsModel.Extension) &&
                    Security.FromString(it.MultiTagsModel.Extension) == security);
                    if (updateViewModel != null)
                    {
                        updateViewModel.MultiTagsModel.Tags?.Clear();

                        // Limit labels are refetched from Telsatix before SetLimitTag copies them
                        // onto the cleared tag.
                        if (IsUpperLimitUp(model.LastPrice, model.LimitPrice, model.AskPrice1, model.StopBrand))
                        {
                            await UpdateMultiTagTelsatixData(new Dictionary<Security, StockTagModel>() 
                            { { security, model } });
                            SetLimitTag(ref updateViewModel, model);
                        }
                    }
                }

                UpdateMultiTagsModel(model, leadStocksData);
                UpdateSingleTagViewModel(model);
            }
        }

        /// <summary>
        /// Copies latest price, upper limit, first ask price and stop flag into the model and
        /// reports whether any of them differed. Fields missing from the data leave the model
        /// unchanged. The model is changed in place, so UpdateStockTagModel also uses this to seed
        /// a new model and ignores the result.
        /// </summary>
        private bool                                LimitUpStateIsChanged(ref StockTagModel model, IDictionary<Field, object> leadStocksData)
        {
            var changed = false;
            if (leadStocksData.TryGetValue(QuoteFields.latest, out var latest)
                && model.LastPrice != latest.ValueAsDouble())
            {
                model.LastPrice = latest.ValueAsDouble();
                changed = true;
            }
            if (leadStocksData.TryGetValue(QuoteFields.upperlim, out var limitUpper)
                && model.LimitPrice != limitUpper.ValueAsDouble())
            {
                model.LimitPrice = limitUpper.ValueAsDouble();
                changed = true;

            }

            if (leadStocksData.TryGetValue(QuoteFields.ask_price_1, out var ask_price_1)
                && model.AskPrice1 != ask_price_1.ValueAsDouble())
            {
                model.AskPrice1 = ask_price_1.ValueAsDouble();
                changed = true;
            }

            if (leadStocksData.TryGetValue(QuoteFields.stop_brand, out var stop_sym))
            {
                var symbol_p = stop_sym.ValueAsString();
                // Only the first two characters of the flag are kept, so "ABC" is stored as "AB"
                // and "A" stays "A".
                if (symbol_p.Length >= 2)
                {
                    symbol_p = symbol_p.Substring(0, 2);
                }

                if (model.StopBrand != symbol_p)
                {
                    model.StopBrand = symbol_p;
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Requests both limit-up indices for every security in pairs in one call, then turns each
        /// response row into a Field-to-value dictionary keyed through _indices. Each row is
        /// applied to the StockTagModel of the same security.
        /// </summary>
        private async Task UpdateMultiTagTelsatixData(Dictionary<Security, StockTagModel> pairs)
        {
            var vipRequestModel = new RequestSpecificDataModel();
            var codeSelectors = new SpecificCodeSelectors
            {
                Include = new List<SpecificCodeFilter>()
                {
                     new SpecificCodeFilter(){Type = "stock_code", Values = pairs.Select(it => $"{it.Key.Market.OldIdOrNewMarket}:{it.Key.Code}").ToList() }
                }
            };
            vipRequestModel.CodeSelectors = codeSelectors;
            vipRequestModel.Indexes = _indices.Select(it => new SpecificIndexes { IndexId = it.Item2, TimeStamp = "0", TimeType = "SNAPSHOT" }).ToList();
            var vipTags = await DataApiHelper.RequestTelsatixSpecificDataAsync(vipRequestModel, "b2b-yhb-block-brief-info");
            foreach (var mdata in vipTags.Data)
            {
                var rt_Model = new Dictionary<Field, object>();
                foreach (var value in mdata.Data)
                {
                    // An Idx outside _indices gives the default tuple (null, null), which fails
                    // the check below and is skipped. For example, Idx 2 adds nothing.
                    var item = _indices.ElementAtOrDefault(value.Idx);
                    if (item.Item1 != null || item.Item2 != null)
                    {
                        rt_Model.Add(item.Item1, value.Value);
                    }
                }
                // Rows for securities that are not in pairs are ignored.
                if (pairs.TryGetValue((mdata as ResponseSpecificMataData).Security, out var model))
                {
                    UpdateMultiTagsModel(model, rt_Model);
                }
            }
        }


        /// <summary>
        /// True when the latest price has reached the upper limit, the first ask is bad or zero,
        /// and the stop flag is empty or is not "H". For example, latest 10.5, limit 10.5, ask 0
        /// and flag "" gives true, and ask 10.51 gives false.
        /// </summary>
        private bool                                IsUpperLimitUp(double latest, double limtUpper, double ask_price_1, string symbol_p) => latest >= limtUpper && 
            (ask_price_1.IsBad() || ask_price_1.ValueAsDouble() == 0)
            && (string.IsNullOrEmpty(symbol_p) || symbol_p != "H");

        private string                             GetRisePercentageText(Security security, double percentageValue) => FieldTextConverter.Convert(security, QuoteFields.rise_percentage, percentageValue, FieldValueFormat.Text_AddPlus);

        private string                             GetYTDText(Security security, double nczj) => FieldTextConverter.Convert(security, QuoteFields.NCZJ, nczj, FieldValueFormat.Text_AddPlus);

        /// <summary>
        /// Chooses the highlight brush by comparing the year-to-date value with 0.0.
        /// </summary>
        private string                             GetYTDBrushKey(double nczj) => FieldColorKeyCoverter.get_compare_base_brush(nczj, 0.0);

        private string                             GetSecurityBrushKey(Security security, Dictionary<Field, object> data) => FieldColorKeyCoverter.Convert(security, QuoteFields.security_name, data, FieldValueColor.TextColor, FieldColorKeyCoverter.ConvertStatus.Bare);

        /// <summary>
        /// Accepts only securities whose market maps to the "Block" quotation layout key. Null
        /// securities, bad markets and unmapped markets all return false.
        /// </summary>
        private bool                               IsRightSecurity(Security security)
        {
            if(security == null || security.Market.IsBad)
            {
                return false;
            }

            if (FutureHelper.MarketToQuotationLayoutKey.TryGetValue(security.Market, out string value))
            {
                return (value == "Block");
            }
            return false;
    
        }

        #region Updates
        /// <summary>
        /// Resets the highlight to Brush.C2. When the reply contains this security, it stores the
        /// name in _blockName and lets RefreshBlockYTD write the texts and brush, then returns.
        /// Without data, BlockFullText is built from the previous _blockName with "--" as the
        /// value.
        /// </summary>
        private async Task                          UpdateBlockNameAndRisePercent()
        {
            var fields = new List<QuoteField>
            {
                QuoteFields.security_name,
                QuoteFields.NCZJ
            };
            var data = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(Security, fields), fields);
            
            Model.HighLightBrushKey = "Brush.C2";
            
            var name = "--";
            var ncz = "--";

            if(data != null && data.data != null && data.data.TryGetValue(Security, out var fieldData))
            {
               if(fieldData.TryGetValue(QuoteFields.security_name, out var block_name))
               {
                    name = block_name.ToString();
                    _blockName = name;
                }
                 ncz = RefreshBlockYTD(fieldData);
                return;            
            }

            Model.BlockFullText = $"{Theme.Languages.GetCurrentLanguageText(_blockName, true)}（{Theme.Languages.GetCurrentLanguageText("年初至今：", true)}{ncz}）";

        }

        /// <summary>
        /// Formats the year-to-date value with a plus sign, colours the highlight by its sign, and
        /// rewrites both BlockHighText (a single entry) and BlockFullText. It returns "--" when the
        /// field is absent. Both the initial load and the year-to-date timer use it.
        /// </summary>
        private string                             RefreshBlockYTD(IDictionary<Field, object> data)
        {
            var ncz = "--";

            if (data.TryGetValue(QuoteFields.NCZJ, out var nczj))
            {
                double value = nczj.ValueAsDouble();
                ncz = GetYTDText(Security, value);
                Model.HighLightBrushKey = (!string.IsNullOrEmpty(ncz) && ncz!= "--") ? GetYTDBrushKey(value) : "Brush.C2";
            }

            Model.BlockHighText.Clear();
            Model.BlockHighText.Add(ncz);
            Model.BlockFullText = $"{Theme.Languages.GetCurrentLanguageText(_blockName, true)}（{Theme.Languages.GetCurrentLanguageText("年初至今：", true)}{ncz}）";
            return ncz;
        }

        /// <summary>
        /// Asks for the block's related securities sorted by rise percentage, descending, starting
        /// at 0 and taking _leadStockCount. With the default of 3, these are the block's three
        /// biggest gainers. The header text is set only when at least one stock comes back.
        /// </summary>
        private async Task<LeadStockParameter>     UpdateLeadStocks()
        {
            var leadStock = new LeadStockParameter();
            var relatedSecurities = await DataCenter.Current.RequestRelatedSecuritiesV2(Security, sort_begin: 0, sort_count: _leadStockCount, sort_field: QuoteFields.rise_percentage, sort_order: SortOrder.Descending);
            var stocksArray = new SortedCollectionReplyData(relatedSecurities);
            leadStock.LeadStocks = stocksArray.securities;
            if (leadStock.LeadStocks.Count > 0)
            {
                leadStock.LeadingStockText = Theme.Languages.GetCurrentLanguageText("当日领涨股：", true);
            }

            return leadStock;
        }

        /// <summary>
        /// Does nothing for an empty list. It requests realtime fields, builds one StockTagModel
        /// per lead stock present in the reply (in LeadStocks order), adds Telsatix limit tags,
        /// swaps in the new list, rebuilds the UI collection and finally moves the push
        /// subscription to the new stocks. Any exception, including a duplicate security in
        /// ToDictionary, is logged and leaves the earlier tags and subscription in place.
        /// </summary>
        private async Task                          UpdateStockTagModel()
        {
            if (!LeadStocks.Any())
            {
                return;
            }

            try
            {
                List<StockTagModel> stockTags = new List<StockTagModel>();
                var fields = new List<QuoteField>() { QuoteFields.full_code, QuoteFields.security_name, QuoteFields.rise_percentage, QuoteFields.latest, QuoteFields.upperlim };
                var reply = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(LeadStocks, fields), fields);
                var realtimePrices = reply.data;
                foreach (var security in LeadStocks)
                {
                    var stockTag = new StockTagModel { Security = security };
                    if (realtimePrices.ContainsKey(security))
                    {
                        var data = realtimePrices[security];
                        // The change flag is ignored here. The call only copies the price fields
                        // the limit-up check needs into the new model.
                        LimitUpStateIsChanged(ref stockTag, data);
                        UpdateMultiTagsModel(stockTag, data);
                        if (data.TryGetValue(QuoteFields.security_name, out var stock_name) && stock_name != null)
                        {
                            stockTag.StockName = stock_name.ToString();

                        }

                        stockTags.Add(stockTag);

                    }
                }

                await UpdateMultiTagTelsatixData(stockTags.ToDictionary(it => it.Security, it => it));
                // The list is replaced as a whole rather than edited, so push handlers see either
                // the old list or the new one.
                _stockTagModels = stockTags;
                UpdateMultiTagsViewModel();
                UnSubscribe();
                Subscribe(LeadStocks, _subFields);
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), true);
            }
        }

        /// <summary>
        /// Rewrites only the rise-percentage text of the matching tag, on the UI thread, because
        /// push handlers call it from background threads.
        /// </summary>
        private void                               UpdateSingleTagViewModel(StockTagModel stockTagModel)
        {
            if (stockTagModel == null)
            {
                return;
            }

            var updateViewModel = MultiTagsCollectionViewModel.MultiTagsCollection.FirstOrDefault(it => it != null &&
                           !string.IsNullOrEmpty(it.MultiTagsModel.Extension) &&
                           Security.FromString(it.MultiTagsModel.Extension) == stockTagModel.Security);
            if (updateViewModel != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    updateViewModel.MultiTagsModel.Value = GetRisePercentageText(stockTagModel.Security, stockTagModel.RisePercentage);
                });
            }
        }

        /// <summary>
        /// Replaces the tag list with at most two labels, status first and then type, skipping
        /// empty ones.
        /// </summary>
        private void                               SetLimitTag(ref MultiTagsViewModel multiTagsViewModel, StockTagModel model)
        {
            multiTagsViewModel.MultiTagsModel.Tags = new List<string>();
            if (!string.IsNullOrEmpty(model.LimitUpStatus))
            {
                multiTagsViewModel.MultiTagsModel.Tags.Add(model.LimitUpStatus);
            }
            if (!string.IsNullOrEmpty(model.LimitUpType))
            {
                multiTagsViewModel.MultiTagsModel.Tags.Add(model.LimitUpType);
            }
        }





        /// <summary>
        /// Rebuilds the whole tag collection on the UI thread from _stockTagModels. Each tag gets
        /// the stock name, rise text, the security string as its key, a name colour and a font size
        /// of 12.
        /// </summary>
        public void                                UpdateMultiTagsViewModel()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {

                MultiTagsCollectionViewModel.MultiTagsCollection.Clear();
                foreach (var mdata in _stockTagModels)
                {
                    var model = new MultiTagsViewModel();
                    model.SetTagsInfo(mdata.StockName, GetRisePercentageText(mdata.Security, mdata.RisePercentage), mdata.Security.ToString(),
                                       GetSecurityBrushKey(mdata.Security, new Dictionary<Field, object>() { { QuoteFields.security_name, mdata.StockName } }), 12);
                    SetLimitTag(ref model, mdata);
                    // Removing each handler before adding it keeps one subscription per handler
                    // even if a model already had them attached.
                    model.KeyClickedAction -= OnClickLeadStockTag;
                    model.KeyClickedAction += OnClickLeadStockTag;
                    model.KeyMouseEnterAction -= OnMouseEnterLeadStockTag;
                    model.KeyMouseEnterAction += OnMouseEnterLeadStockTag;
                    model.KeyMouseLeaveAction -= OnMouseLeaveLeadStockTag;
                    model.KeyMouseLeaveAction += OnMouseLeaveLeadStockTag;
                    MultiTagsCollectionViewModel.MultiTagsCollection.Add(model);
                }
            });
        }

        /// <summary>
        /// The tag events are forwarded to whatever handlers the host assigned. When none is
        /// assigned, nothing happens.
        /// </summary>
        private void OnMouseLeaveLeadStockTag(object arg1, string arg2)
        {
            KeyMouseLeaveAction?.Invoke(arg1, arg2);
        }

        private void OnMouseEnterLeadStockTag(object arg1, string arg2)
        {
            KeyMouseEnterAction?.Invoke(arg1, arg2);
        }

        private void OnClickLeadStockTag(string obj)
        {
            KeyMouseDownAction?.Invoke(obj);
        }

        /// <summary>
        /// Limit status and type are overwritten only when the converted text is non-empty and not
        /// "--", so an earlier label survives data that cannot be converted. The rise percentage is
        /// taken whenever the field is present.
        /// </summary>
        private void                               UpdateMultiTagsModel(StockTagModel model, Dictionary<Field, object> data)
        {
            if (model == null)
            {
                return;
            }

            if (data.TryGetValue(QuoteFields.RiseLimitState, out var risingLimitState))
            {
                var text = FieldTextConverter.Convert(model.Security, QuoteFields.RiseLimitState, data, FieldValueFormat.Text);
                if (!string.IsNullOrEmpty(text)&& text != "--" )
                {
                    model.LimitUpStatus = text;
                }
            }
            if (data.TryGetValue(QuoteFields.RiseLimitType, out var risingLimitType))
            {
                var text = FieldTextConverter.Convert(model.Security, QuoteFields.RiseLimitType, data, FieldValueFormat.Text);
                if (!string.IsNullOrEmpty(text) && text != "--")
                {
                    model.LimitUpType = text;
                }
            }
            if (data.TryGetValue(QuoteFields.rise_percentage, out var risingPercentage))
            {
                model.RisePercentage = risingPercentage.ValueAsDouble();
            }
        }
        #endregion


        /// <summary>
        /// Requests the block's description index for SecurityCode and picks the response row whose
        /// Code equals SecurityCode. When the row has several values, the last one wins, and an
        /// empty value gives null. It also returns null for a null or bad security, or when no row
        /// matches.
        /// </summary>
        private async Task<string>                 UpdateBlockIntroduction()
        {
            string introduction = null;
            if (Security.IsNullOrBad(Security))
            {
                return introduction;
            }

            var requestModel = new RequestSpecificDataModel();
            var codeSelectors = new SpecificCodeSelectors
            {
                Include = new List<SpecificCodeFilter>()
                {

                    new SpecificCodeFilter(){Type = "stock_code", Values = (new List<Security>{Security}).Select(it => $"{it.Market.OldIdOrNewMarket}:{it.Code}").ToList() }
                }
            };

            requestModel.CodeSelectors = codeSelectors;
            requestModel.Indexes = new List<SpecificIndexes>
            {
                    new SpecificIndexes { IndexId = "F10-ind_decription", TimeStamp = "0", TimeType = "SNAPSHOT" }
            };

            var response = await DataApiHelper.RequestTelsatixSpecificDataAsync(requestModel, "b2b-yhb-block-brief-info");
            var ccc = response.Data.FirstOrDefault(it => string.Equals(SecurityCode, it.Code));
            if(ccc != null && ccc.Data != null) 
            {
                foreach (var mData in ccc.Data)
                {
                    var introductionItem = mData.Value?.ToString();
                    introduction = string.IsNullOrEmpty(introductionItem) ? null : introductionItem;
                }
            }
           
            return introduction;
        }

        /// <summary>
        /// Ends push subscriptions, unregisters from GlobalTimers, detaches both timer handlers and
        /// drops both timers. Update calls it first, so a refresh never leaves the previous block's
        /// sources running.
        /// </summary>
        public void Stop()
        {
            if(this is not null)
            {
                UnSubscribe();
            }

            GlobalTimers.Instance.UnRegistry(this);
            if (_requestLeadStocksTimer != null)
            {
                _requestLeadStocksTimer.Elapsed -= LeadStockRequestCallBack;
            }

            _requestLeadStocksTimer?.Stop();
            _requestLeadStocksTimer = null;
            if (_requestYTDTimer != null)
            {
                _requestYTDTimer.Elapsed -= YTDRequestCallBack;
            }

            _requestYTDTimer?.Stop();
            _requestYTDTimer = null;
        }

        /// <summary>
        /// Order matters here. The reset runs first, then the name and year-to-date values, then
        /// the year-to-date timer. Assigning LeadStocks then starts the lead timer and the tag
        /// rebuild, and the introduction is loaded before registering its periodic refresh. For a
        /// non-block security, only the two texts are cleared.
        /// </summary>
        public async Task Update()
        {
            this.Stop();
            _leadStocks.Clear();
            this.MultiTagsCollectionViewModel.MultiTagsCollection.Clear();
            if (IsRightSecurity(Security))
            {
                //更新板块名字和板块涨跌幅
                await UpdateBlockNameAndRisePercent();
                InitYTDTimer();
                //更新领涨股
                var leadStock = await UpdateLeadStocks();
                // Because _leadStocks was just cleared, any non-empty result counts as changed. An
                // empty result starts no lead-stock timer and builds no tags.
                LeadStocks = leadStock.LeadStocks;

                Model.LeadingStockText = leadStock.LeadingStockText;
                //获取板块简介, 板块简介5分钟刷新一次
                Model.BlockIntroduction = await UpdateBlockIntroduction();
                GlobalTimers.Instance.Registry(this, _blockIntroductionTimerEllapsed);
            }
            else
            {
                Model.LeadingStockText = string.Empty;
                Model.BlockIntroduction = string.Empty;
            }
        }

        /// <summary>
        /// Runs the work on a task so the timer thread is not blocked. It refetches the gainers
        /// only during trading time, and reassigning LeadStocks rebuilds everything only when the
        /// list differs.
        /// </summary>
        private void LeadStockRequestCallBack(object sender, System.Timers.ElapsedEventArgs e)
        {
            Task.Run(async () =>
            {
                if (await GetIsInTradeTime(DataCenter.Current.ServerTimeV2, releated_securites.sh_index))
                {
                    LeadStocks = (await UpdateLeadStocks()).LeadStocks;
                }
            });
        }

        /// <summary>
        /// Refreshes only the year-to-date field during trading time. Exceptions are logged because
        /// nothing awaits an async void handler.
        /// </summary>
        private async void                         YTDRequestCallBack(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (await GetIsInTradeTime(DataCenter.Current.ServerTimeV2, releated_securites.sh_index))
                {
                    var fields = new List<QuoteField>
                    {
                       QuoteFields.NCZJ
                    };
                    var data = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(Security, fields), fields);
                    if (data != null && data.data != null && data.data.TryGetValue(Security, out var fieldData))
                    {
                        RefreshBlockYTD(fieldData);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString(), true);
            }
        }


        /// <summary>
        /// Called by GlobalTimers after Update registers this instance. It reloads the introduction
        /// only for a valid block during trading time.
        /// </summary>
        public async void                          TimerElapedCallBack()
        {
            var isInTradeTime = await GetIsInTradeTime(DataCenter.Current.ServerTimeV2, releated_securites.sh_index);
            if (IsRightSecurity(Security) && isInTradeTime)
            {
                Model.BlockIntroduction = await UpdateBlockIntroduction();
            }
        }

        /// <summary>
        /// Returns false for a MinValue or MaxValue time or a bad security. The session is read
        /// from the market info service; if it is missing, today's time info is requested, saved
        /// and read again. The result is true when any trading span contains the time, boundaries
        /// included.
        /// </summary>
        public static async Task<bool>              GetIsInTradeTime(DateTime dateTime, Security security)
        {
            if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue || (Security.IsNullOrBad(security)))
            {
                return false;
            }
            string session = time_zone_market_info_service.instance.GetSession(security);
            if (string.IsNullOrEmpty(session))
            {
                var result = await Sdk.NewProtocol.DataCenter.RequestTodayTimeInfoV2(security);
                if (result.IsBad)
                {
                    return false;
                }
                time_zone_market_info_service.instance.SaveData(security, result.AsString());
                session = time_zone_market_info_service.instance.GetSession(security);
                if (string.IsNullOrEmpty(session))
                {
                    return false;
                }
            }

            return TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, session, Helpers.GetTimeConvertArg(security, false, security)).Any(timeSpan => timeSpan.start <= dateTime && timeSpan.stop >= dateTime);

        }

        /// <summary>
        /// Carries UpdateLeadStocks's result. The text stays empty when no lead stocks were
        /// returned.
        /// </summary>
        private class LeadStockParameter
        {
            public List<Security> LeadStocks { get; set; } = new List<Security>();
            public string LeadingStockText = string.Empty;
        }
    }
}
