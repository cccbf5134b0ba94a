using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Windows.Input;
using Weldalio.Widgets.HttpModel;

namespace Weldalio.Widgets
{
    // The smart stock-pick view model's (SmartStockPickVM) models, in the form of their siblings (SmartStockIndex, SmartStockHotPlateModel, SmartStockMarketWebModel): JSON names
    // in the replies' snake case, client-only state not serialized.

    /// <summary>A view command that runs its action with the command parameter, when its rule (if any) allows.</summary>
    public class CustomCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public CustomCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute?.Invoke(parameter);
    }

    /// <summary>One strategy block of the stock pick: its block, name and iwencai question, and its view state.</summary>
    public class SmartStockStrategyItemModel : BaseNotifyPropertyChanged
    {
        private string _blockName;
        private bool _isChecked, _isAutoRefresh, _isNewBuild, _isEnterRiseArea;
        private BlockStockPercentData _percentData;

        public int BlockId { get; set; }

        public string BlockName
        {
            get { return _blockName; }
            set { _blockName = value; RaisePropertyChanged(nameof(BlockName)); }
        }

        /// <summary>The iwencai question the block's securities come from.</summary>
        public string WencaiQuestions { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; RaisePropertyChanged(nameof(IsChecked)); }
        }

        public bool IsAutoRefresh
        {
            get { return _isAutoRefresh; }
            set { _isAutoRefresh = value; RaisePropertyChanged(nameof(IsAutoRefresh)); }
        }

        /// <summary>A strategy being built, not saved as a block yet.</summary>
        public bool IsNewBuild
        {
            get { return _isNewBuild; }
            set { _isNewBuild = value; RaisePropertyChanged(nameof(IsNewBuild)); }
        }

        /// <summary>The mouse is over the block's rise area (the view shows its rise).</summary>
        public bool IsEnterRiseArea
        {
            get { return _isEnterRiseArea; }
            set { _isEnterRiseArea = value; RaisePropertyChanged(nameof(IsEnterRiseArea)); }
        }

        private System.Windows.Visibility _itemVisibility = System.Windows.Visibility.Visible;

        /// <summary>Whether the item shows (hidden while it is dragged to another place).</summary>
        public System.Windows.Visibility ItemVisibility
        {
            get { return _itemVisibility; }
            set { _itemVisibility = value; RaisePropertyChanged(nameof(ItemVisibility)); }
        }

        /// <summary>The block's rise (BlockPencentageExtension's reply).</summary>
        public BlockStockPercentData PercentData
        {
            get { return _percentData; }
            set { _percentData = value; RaisePropertyChanged(nameof(PercentData)); }
        }
    }

    /// <summary>A chosen condition of the pick: its mark, its text (empty: the mark's condition was cleared) and its title.</summary>
    public class SelectionInfoModel
    {
        public string Marking { get; set; }

        public string Content { get; set; }

        public string Title { get; set; }
    }

    /// <summary>A condition's chart background reply.</summary>
    public class VisualBackgroundModel
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public VisualBackgroundData Data { get; set; }
    }

    /// <summary>The chart background's lines (no caller reads one of their values).</summary>
    public class VisualBackgroundLine
    {
    }

    /// <summary>A security of an iwencai result: its market and code.</summary>
    public class WenCaiSecurity
    {
        [JsonPropertyName("market")]
        public string Market { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }
    }

    /// <summary>A market the pick offers.</summary>
    public class SmartStockMarket
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
    }

    /// <summary>A hot plate of the recommendation list.</summary>
    public class SinglePlateData
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
    }

    /// <summary>The smart stock-pick header of one strategy block (StrategyBlockHeaderManager's file): its query and data.</summary>
    public class BlockItemConfig
    {
        public int BlockId { get; set; }

        public string Query { get; set; }

        public FinancialData Data { get; set; }
    }

    /// <summary>An iwencai stock-pick reply: its code (0 is success) and its data, the result list (WencaiResultData).</summary>
    public class WencaiResultDataModel : BaseNotifyPropertyChanged, IUpdateLanguage
    {
        [JsonPropertyName("code")]
        public int Code { get; set; }

        private WencaiResultData _data;

        [JsonPropertyName("data")]
        public WencaiResultData Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged(nameof(Data)); }
        }

        /// <summary>The result's texts follow the language: its data is raised again so bound views read them anew.</summary>
        public void UpdateLanguageText()
        {
            RaisePropertyChanged(nameof(Data));
        }
    }
}
