using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using PrefabComponent.Base;
using PrefabComponent.ViewModel;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.DataApi;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The key statistics board's data (关键数据): the fields chosen for the board's market key
    /// (<see cref="KeyStaticsConfigManager"/>), their values for the bound security, and the field editor's lists.
    /// Live values come from one full request (quote fields and data-service fields), then the quote push, and a
    /// 3-second poll for the fields the push does not carry (the interval the plug-in's MCP description gives); in
    /// playback (<see cref="IsDataFromSuperTradeCache"/>) they are read from the plug-in's cache for
    /// <see cref="CurTime"/> and nothing is requested.
    /// </summary>
    public class KeyStatisticsViewModel : BaseViewModel, ITimerCallBackSettable
    {
        /// <summary>The poll interval in seconds (GlobalTimers counts whole seconds).</summary>
        private const double PollSeconds = 3;

        private static readonly QuoteField[] LimitFields = { QuoteFields.upperlim, QuoteFields.lowerlim };
        private static readonly QuoteField[] PriceFields = { QuoteFields.latest, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.upperlim, QuoteFields.lowerlim };

        private readonly List<DataPushJob> _pushJobs = new List<DataPushJob>();
        private List<KeyStaticsItem> _systemSelected = new List<KeyStaticsItem>();
        private List<OptionItemViewModel> _systemSelectedOptions = new List<OptionItemViewModel>();
        private List<OptionItemViewModel> _systemAvailableOptions = new List<OptionItemViewModel>();
        private DateTime _curTime;

        public Func<bool> IsKZZ { get; set; }
        public Func<bool> IsLoaded { get; set; }
        public Action<List<object>, List<object>> OptionChanged { get; set; }
        public Func<Security, DateTime, List<QuoteField>, Dictionary<Field, FieldValue>> GetDataItem { get; set; }
        public Action<string> SendAction { get; set; }

        public KeyStatisticsAcrossViewModel AcrossViewModel { get; } = new KeyStatisticsAcrossViewModel();
        public KeyStatisticsDisplayViewModel DisplayViewModel { get; } = new KeyStatisticsDisplayViewModel();

        public ObservableCollection<OptionItemViewModel> SelectedOptions { get; } = new ObservableCollection<OptionItemViewModel>();
        public ObservableCollection<OptionItemViewModel> AvailableOptions { get; } = new ObservableCollection<OptionItemViewModel>();

        public string MarketKey { get; set; }
        public Security Security { get; set; } = Security.BadSecurity;
        public bool IsDataFromSuperTradeCache { get; set; }

        public DateTime CurTime
        {
            get => _curTime;
            set
            {
                _curTime = value;
                UpdateFromCache();
            }
        }

        public KeyStatisticsViewModel()
        {
            AcrossViewModel.ItemClicked = item => SendAction?.Invoke(item.ItemKey);
        }

        /// <summary>
        /// Rebuilds the items from the fields chosen for <see cref="MarketKey"/> and, when the data is running, asks
        /// for their values again.
        /// </summary>
        public void UpdateAcrossItem()
        {
            if (string.IsNullOrEmpty(MarketKey))
            {
                return;
            }

            AcrossViewModel.SetItems(KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(MarketKey));
            if (IsDataFromSuperTradeCache)
            {
                UpdateFromCache();
            }
            else if (IsRunning)
            {
                Start();
            }
        }

        public override void Start()
        {
            StopFeed();
            base.Start();
            if (IsDataFromSuperTradeCache)
            {
                UpdateFromCache();
                return;
            }

            if (IsLoaded?.Invoke() != false)
            {
                _ = RequestAndSubscribe();
            }
        }

        public override void Stop()
        {
            StopFeed();
            base.Stop();
        }

        private void StopFeed()
        {
            GlobalTimers.Instance.UnRegistry(this);
            _pushJobs.Stop();
            _pushJobs.Clear();
        }

        /// <summary>The requested fields: the items' fields, the limit prices (for the limit underline) and, for a
        /// convertible bond, its conversion stock's change (ZGZF).</summary>
        private List<QuoteField> RequestFields()
        {
            var fields = AcrossViewModel.KeyValueItems.Select(item => item.Field).Where(field => field != null).Distinct().ToList();
            fields.AddRange(LimitFields.Where(field => !fields.Contains(field)));
            if (IsKZZ?.Invoke() == true && !fields.Contains(QuoteFields.ZGZF))
            {
                fields.Add(QuoteFields.ZGZF);
            }
            return fields;
        }

        private async Task RequestAndSubscribe()
        {
            var security = Security;
            if (Security.IsNullOrBad(security) || AcrossViewModel.KeyValueItems.Count == 0)
            {
                return;
            }

            var fields = RequestFields();
            await Request(security, fields);
            if (security != Security || !IsRunning)
            {
                return;
            }

            var pushFields = fields.Where(field => !(field is DataApiField) && !RequestParam.UnSupportPushFields.Contains(field)).ToList();
            foreach (var job in NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security> { security }, pushFields))
            {
                job.Pushed += OnPushed;
                _pushJobs.Add(job);
            }
            GlobalTimers.Instance.Registry(this, PollSeconds);
        }

        private async Task Request(Security security, ICollection<QuoteField> fields)
        {
            var quoteFields = fields.Where(field => !(field is DataApiField)).ToList();
            var apiFields = fields.OfType<DataApiField>().ToList();
            var data = new Dictionary<Field, object>();
            if (quoteFields.Count > 0)
            {
                var reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { security }, quoteFields), quoteFields);
                if (reply.Data.TryGetValue(security, out var row))
                {
                    foreach (var pair in row)
                    {
                        data[pair.Key] = pair.Value;
                    }
                }
            }
            foreach (var pair in await DataApiFieldHelper.RequestDataApiFields(security, apiFields, "b2b-yhb-fieldgrid"))
            {
                data[pair.Key] = pair.Value;
            }

            if (security == Security)
            {
                AcrossViewModel.Update(security, data, true);
            }
        }

        /// <summary>The poll: the fields the push does not carry, and the data-service fields.</summary>
        public void TimerElapedCallBack()
        {
            var fields = RequestFields().Where(field => field is DataApiField || RequestParam.UnSupportPushFields.Contains(field)).ToList();
            if (fields.Count > 0)
            {
                _ = Request(Security, fields);
            }
        }

        private void OnPushed(DataPushJob job, DataResponse response)
        {
            var row = new GenericSubscribePushData(response as DataResponseV2, RequestFields()).find_data_by_security(Security);
            if (row != null)
            {
                AcrossViewModel.Update(Security, row, true);
            }
        }

        private void UpdateFromCache()
        {
            if (!IsDataFromSuperTradeCache || GetDataItem == null || Security.IsNullOrBad(Security))
            {
                return;
            }

            var fields = RequestFields();
            var data = GetDataItem(Security, CurTime, fields)?.ConvertToObjectDic() ?? new Dictionary<Field, object>();
            foreach (var field in fields.Where(field => !data.ContainsKey(field)))
            {
                data[field] = default;
            }
            AcrossViewModel.Update(Security, data, false);
        }

        #region 字段编辑
        /// <summary>
        /// The editor's lists: the user's selected and available fields, and the system's (what "reset" returns to).
        /// </summary>
        public void SetOptionData(List<OptionItemViewModel> selected, List<OptionItemViewModel> available, List<OptionItemViewModel> systemSelected, List<OptionItemViewModel> systemAvailable)
        {
            Fill(SelectedOptions, selected);
            Fill(AvailableOptions, available);
            _systemSelectedOptions = systemSelected;
            _systemAvailableOptions = systemAvailable;
        }

        /// <summary>Moves an available field to the end of the selected ones.</summary>
        public void SelectOption(OptionItemViewModel item)
        {
            if (item != null && AvailableOptions.Remove(item))
            {
                SelectedOptions.Add(item);
            }
        }

        /// <summary>Moves a selected field back to the available ones.</summary>
        public void UnselectOption(OptionItemViewModel item)
        {
            if (item != null && SelectedOptions.Remove(item))
            {
                AvailableOptions.Add(item);
            }
        }

        /// <summary>Moves a selected field up (negative) or down (positive) in the board's order.</summary>
        public void MoveOption(OptionItemViewModel item, int offset)
        {
            var index = SelectedOptions.IndexOf(item);
            var target = index + offset;
            if (index >= 0 && target >= 0 && target < SelectedOptions.Count)
            {
                SelectedOptions.Move(index, target);
            }
        }

        /// <summary>Puts the system's default selection back in the editor (saved only on confirm).</summary>
        public void ResetOptions()
        {
            Fill(SelectedOptions, _systemSelectedOptions);
            Fill(AvailableOptions, _systemAvailableOptions);
        }

        /// <summary>Hands the edited lists (the fields in each item's Tag) to the plug-in, which saves and casts them.</summary>
        public void ConfirmOptions()
        {
            OptionChanged?.Invoke(AvailableOptions.Select(item => item.Tag).ToList(), SelectedOptions.Select(item => item.Tag).ToList());
        }

        private static void Fill(ObservableCollection<OptionItemViewModel> target, IEnumerable<OptionItemViewModel> items)
        {
            target.Clear();
            foreach (var item in items ?? Enumerable.Empty<OptionItemViewModel>())
            {
                target.Add(item);
            }
        }
        #endregion

        internal static bool IsPriceField(Field field) => PriceFields.Any(price => price.Equals(field));
    }

    /// <summary>
    /// The board's items and their look: the font size of the chosen type size, and whether each value stands right of
    /// its name or under it (<see cref="IsVertical"/>).
    /// </summary>
    public class KeyStatisticsAcrossViewModel : ObservableObject
    {
        private bool _isVertical;
        private double _fontSize = FontSizeOf(TypeSizes.MaxRight);

        public ObservableCollection<KeyValueItemViewModel> KeyValueItems { get; } = new ObservableCollection<KeyValueItemViewModel>();

        public Action<KeyValueItemViewModel> ItemClicked { get; set; }

        public bool IsVertical
        {
            get => _isVertical;
            private set => SetProperty(ref _isVertical, value);
        }

        public double FontSize
        {
            get => _fontSize;
            private set => SetProperty(ref _fontSize, value);
        }

        public void SetAcrossTypeSize(TypeSizes typeSize) => FontSize = FontSizeOf(typeSize);

        public void SetAcrossLayout(bool isVertical) => IsVertical = isVertical;

        /// <summary>The font sizes the plug-in's MCP description gives: small 12, medium 14, large 16.</summary>
        public static double FontSizeOf(TypeSizes typeSize)
        {
            switch (typeSize)
            {
                case TypeSizes.Small:
                    return 12;
                case TypeSizes.Medium:
                    return 14;
                default:
                    return 16;
            }
        }

        /// <summary>One item per chosen field, its value "--" until data comes.</summary>
        public void SetItems(IEnumerable<KeyStaticsItem> items)
        {
            KeyValueItems.Clear();
            foreach (var item in items)
            {
                KeyValueItems.Add(new KeyValueItemViewModel(item, FieldOf(item)));
            }
        }

        /// <summary>
        /// Writes a reply's values into the items of its fields: the text in the item's format, the colour of its
        /// colour rule, and (when <paramref name="markLimit"/>) the underline of a price at its limit.
        /// </summary>
        public void Update(Security security, Dictionary<Field, object> data, bool markLimit)
        {
            var upper = data.ContainsKey(QuoteFields.upperlim) ? data.get_value(QuoteFields.upperlim) : 0;
            var lower = data.ContainsKey(QuoteFields.lowerlim) ? data.get_value(QuoteFields.lowerlim) : 0;
            foreach (var item in KeyValueItems.ToList())
            {
                if (item.Field == null || !data.TryGetValue(item.Field, out var value))
                {
                    continue;
                }

                var text = FieldTextConverter.Convert(security, item.Field, value, item.Source.FieldFormat, data);
                item.ItemValue = string.IsNullOrEmpty(text) ? "--" : text;
                item.ValueBrushKey = FieldColorKeyCoverter.Convert(security, item.Field, data, item.Source.FieldColor);
                item.IsUnerline = markLimit && KeyStatisticsViewModel.IsPriceField(item.Field)
                    && double.TryParse(item.ItemValue, out var price) && Helpers.IsLimitUpOrLimitDown(price, upper, lower);
            }
        }

        /// <summary>The field of a configured item: a data-service field by its index id, else a quote field by its id.</summary>
        private static QuoteField FieldOf(KeyStaticsItem item)
        {
            uint.TryParse(item.Id, out var fieldId);
            if (item.Type == KeyStaticsDataType.DataApi)
            {
                return DataModelConstants.GetDataApiField(fieldId, item.IndexId);
            }
            return string.IsNullOrEmpty(item.Type) || item.Type == KeyStaticsDataType.QuoteField
                ? new QuoteField(fieldId, "", FieldDataType.String, TradeClass.None)
                : null;
        }
    }

    /// <summary>One name and value of the board.</summary>
    public class KeyValueItemViewModel : ObservableObject
    {
        private string _itemValue = "--";
        private string _valueBrushKey = "Brush.C2";
        private bool _isUnerline;
        private string _tooltips;

        public KeyValueItemViewModel(KeyStaticsItem source, QuoteField field)
        {
            Source = source;
            Field = field;
        }

        public KeyStaticsItem Source { get; }
        public QuoteField Field { get; }
        public string ItemKey => Source.Name;
        public string KeyBrushKey => "Brush.C2";

        /// <summary>The configured field's id: what the board's MCP answer tells the item by.</summary>
        public string FeatureGuid => Source.Id;

        public string ItemValue
        {
            get => _itemValue;
            set => SetProperty(ref _itemValue, value);
        }

        public string ValueBrushKey
        {
            get => _valueBrushKey;
            set => SetProperty(ref _valueBrushKey, value);
        }

        public bool IsUnerline
        {
            get => _isUnerline;
            set => SetProperty(ref _isUnerline, value);
        }

        public string Tooltips
        {
            get => _tooltips;
            set => SetProperty(ref _tooltips, value);
        }
    }

    /// <summary>The display-style selector's choice: type size and data direction. A choice made in the selector
    /// raises <see cref="OnDisplayStyleChanged"/>; the Set methods (the plug-in's saved style) do not.</summary>
    public class KeyStatisticsDisplayViewModel : ObservableObject
    {
        private TypeSizes _typeSize = TypeSizes.MaxRight;
        private DataDirection _dataDirection;

        public event Action<TypeSizes, DataDirection> OnDisplayStyleChanged;

        public TypeSizes TypeSize
        {
            get => _typeSize;
            set
            {
                if (SetProperty(ref _typeSize, value))
                {
                    OnDisplayStyleChanged?.Invoke(value, DataDirection);
                }
            }
        }

        public DataDirection DataDirection
        {
            get => _dataDirection;
            set
            {
                if (SetProperty(ref _dataDirection, value))
                {
                    OnDisplayStyleChanged?.Invoke(TypeSize, value);
                }
            }
        }

        public void SetTypeSize(TypeSizes typeSize) => SetProperty(ref _typeSize, typeSize, nameof(TypeSize));

        public void SetDataDirection(DataDirection dataDirection) => SetProperty(ref _dataDirection, dataDirection, nameof(DataDirection));
    }
}
