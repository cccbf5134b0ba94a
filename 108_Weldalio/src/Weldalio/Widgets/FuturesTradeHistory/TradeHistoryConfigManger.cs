/*
 * Keeps the grid-header column settings of the trade-history view in the shared configuration. A
 * lazily created single instance offers two writes. One converts a list of header view models to
 * plain models and stores it after a short delay. The other reads the stored list, applies new
 * positions by name, renumbers it and stores it back. The view-model class carries the same six
 * fields as the stored model, with static methods to copy between the two, and raises change
 * notifications only for selection and drag state.
 */
using Jalsavan.Sdk;
using Weldalio.Sdk;
using static Jalsavan.Sdk.AppService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;

namespace Weldalio.Widgets.FuturesTradeHistory
{
    public class TradeHistoryConfigManger
    {
        /// <summary>
        /// Backing field for Instance, created on the first read and reused after that.
        /// </summary>
        private static TradeHistoryConfigManger _tradeHistoryConfigManger;

        /// <summary>
        /// Fixed header name strings; the methods here match columns by each model's Name, not by
        /// these constants.
        /// </summary>
        public const string DEALTIME = "时间";

        public const string PRICE = "成交";

        public const string COUNT = "现手";

        public const string RISE = "增仓";

        public const string PROPERTY = "开平";

        public const string SUMCOUNT = "今日总手";

        public const string STOCKCOUNT = "现量";

        public const string BIDSCOUNT = "笔数";

        private TradeHistoryConfigManger() { }

        public static TradeHistoryConfigManger Instance
        {
            get
            {
                if (_tradeHistoryConfigManger == null)
                    _tradeHistoryConfigManger = new TradeHistoryConfigManger();
                return _tradeHistoryConfigManger;
            }
        }

        /// <summary>
        /// Converts every view model in input order and replaces the whole stored header list with
        /// the result. The 100 ms await comes before the input list is enumerated, so the list is
        /// read as it stands after the delay. Being async void, the caller gets no task to await.
        /// </summary>
        public async void InvokeGridHeadFieldChangedEvent(List<TradeHistoryGridHeadConfigViewModel> tradeHistoryGridHeadConfigModels)
        {
            await Task.Delay(100);
            List<TradeHistoryGridHeadConfigModel> list = new List<TradeHistoryGridHeadConfigModel>();
            foreach (var temp in tradeHistoryGridHeadConfigModels)
            {
                list.Add(TradeHistoryGridHeadConfigViewModel.ConvertToModel(temp));
            }
            ConfigAccessor.SetProperty<TradeHistorySettingConfigModel, List<TradeHistoryGridHeadConfigModel>>(s => s.GridHeadConfigList, list);
        }

        public void UpdateFieldSequence(Dictionary<string, int> headIndexList)
        {

            // Stored entries whose Name is not a key in headIndexList keep their stored Index, and
            // keys that match no stored name are ignored.
            List<TradeHistoryGridHeadConfigModel> tradeHistoryGridHeadConfigModels = ConfigAccessor.GetProperty<TradeHistorySettingConfigModel, List<TradeHistoryGridHeadConfigModel>>(s => s.GridHeadConfigList);
            foreach (TradeHistoryGridHeadConfigModel model in tradeHistoryGridHeadConfigModels)
            {
                if (headIndexList.ContainsKey(model.Name))
                {
                    model.Index = headIndexList[model.Name];
                }
            }
            // Example: stored A=0, B=1, C=2 with headIndexList {C:0, A:5} gives A=5, B=1, C=0,
            // which sorts to C, B, A. OrderBy is stable, so entries with equal Index keep their
            // stored order.
            tradeHistoryGridHeadConfigModels = tradeHistoryGridHeadConfigModels.OrderBy(x => x.Index).ToList();
            int i = 0;
            // Renumbers the sorted list to 0, 1, 2, … so the stored indexes stay contiguous
            // whatever values the caller passed, e.g. C, B, A becomes 0, 1, 2.
            foreach (TradeHistoryGridHeadConfigModel model in tradeHistoryGridHeadConfigModels)
            {
                model.Index = i;
                i++;
            }

            ConfigAccessor.SetProperty<TradeHistorySettingConfigModel, List<TradeHistoryGridHeadConfigModel>>(s => s.GridHeadConfigList, tradeHistoryGridHeadConfigModels);
        }
    }

    public class TradeHistoryGridHeadConfigViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// 排序，与Columns的index相同
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 行头显示的名字
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否能被选择
        /// </summary>
        public bool Checkable { get; set; }
        /// <summary>
        /// 是否被选中
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Only this property and IsDrag raise change notifications; the plain auto-properties
        /// notify no bound view when set.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                OnPropertyChanged(value, ref _isSelected);
            }
        }


        /// <summary>
        /// 是否可拖拽
        /// </summary>
        private bool _isDrag;
        public bool IsDrag
        {
            get => _isDrag;
            set
            {
                OnPropertyChanged(value, ref _isDrag);
            }
        }

        /// <summary>
        /// 列宽
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Copies all six fields into a new model. ConvertToViewModel below is the exact reverse,
        /// so a round trip keeps every value.
        /// </summary>
        public static TradeHistoryGridHeadConfigModel ConvertToModel(TradeHistoryGridHeadConfigViewModel vm)
        {
            return new TradeHistoryGridHeadConfigModel()
            {
                Index = vm.Index,
                Name = vm.Name,
                Checkable = vm.Checkable,
                IsSelected = vm.IsSelected,
                IsDrag = vm.IsDrag,
                Width = vm.Width,
            };
        }

        public static TradeHistoryGridHeadConfigViewModel ConvertToViewModel(TradeHistoryGridHeadConfigModel model)
        {
            return new TradeHistoryGridHeadConfigViewModel()
            {
                Index = model.Index,
                Name = model.Name,
                Checkable = model.Checkable,
                IsSelected = model.IsSelected,
                IsDrag = model.IsDrag,
                Width = model.Width,
            };
        }
    }
}
