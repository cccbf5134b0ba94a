using System;
using System.Collections.ObjectModel;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// The Stock Connect funds pane of LGTRevisionTemplate: the links' balances, net inflows,
    /// turnovers and their change against the previous day (NaN where the day's value is missing),
    /// the pane chooser (0: the funds figures, 1: the constituents' money chart) and the header texts.
    /// </summary>
    public class LgtFundsRevisedViewModel : BaseNotifyPropertyChanged
    {
        private double _hgtBalance = double.NaN, _sgtBalance = double.NaN;
        private double _hgtNetFlowVolume = double.NaN, _sgtNetFlowVolume = double.NaN;
        private double _lgtTransVolume = double.NaN, _hgtTransVolume = double.NaN, _sgtTransVolume = double.NaN;
        private double _lgtTransVolDiff = double.NaN, _hgtTransVolDiff = double.NaN, _sgtTransVolDiff = double.NaN;
        private int _selectedIndex;
        private string _headDescText;
        private string _fundsTime;
        private ObservableCollection<string> _fundTypes = new ObservableCollection<string> { "陆股通资金", "主力净流入" };

        /// <summary>Raised with the new index when the chooser moves to another pane.</summary>
        public event Action<int> SelectedChanged;

        /// <summary>The chooser's items, in the order of SelectedIndex (the names SendCbsaInfo gives the two panes).</summary>
        public ObservableCollection<string> FundTypes
        {
            get => _fundTypes;
            set { _fundTypes = value; RaisePropertyChanged(nameof(FundTypes)); }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (_selectedIndex == value) return;
                _selectedIndex = value;
                RaisePropertyChanged(nameof(SelectedIndex));
                SelectedChanged?.Invoke(value);
            }
        }

        public double HgtBalance { get => _hgtBalance; set => Set(ref _hgtBalance, value, nameof(HgtBalance)); }
        public double SgtBalance { get => _sgtBalance; set => Set(ref _sgtBalance, value, nameof(SgtBalance)); }
        public double HgtNetFlowVolume { get => _hgtNetFlowVolume; set => Set(ref _hgtNetFlowVolume, value, nameof(HgtNetFlowVolume)); }
        public double SgtNetFlowVolume { get => _sgtNetFlowVolume; set => Set(ref _sgtNetFlowVolume, value, nameof(SgtNetFlowVolume)); }
        public double LGTTransVolume { get => _lgtTransVolume; set => Set(ref _lgtTransVolume, value, nameof(LGTTransVolume)); }
        public double HgtTransVolume { get => _hgtTransVolume; set => Set(ref _hgtTransVolume, value, nameof(HgtTransVolume)); }
        public double SgtTransVolume { get => _sgtTransVolume; set => Set(ref _sgtTransVolume, value, nameof(SgtTransVolume)); }
        public double LGTTransVolDiff { get => _lgtTransVolDiff; set => Set(ref _lgtTransVolDiff, value, nameof(LGTTransVolDiff)); }
        public double HgtTransVolDiff { get => _hgtTransVolDiff; set => Set(ref _hgtTransVolDiff, value, nameof(HgtTransVolDiff)); }
        public double SgtTransVolDiff { get => _sgtTransVolDiff; set => Set(ref _sgtTransVolDiff, value, nameof(SgtTransVolDiff)); }

        /// <summary>The text beside the chart's header (bound by LGTRevisionTemplate.ChartDataElement).</summary>
        public string HeadDescText { get => _headDescText; set { _headDescText = value; RaisePropertyChanged(nameof(HeadDescText)); } }

        /// <summary>The trade day shown by the help panel's date label.</summary>
        public string FundsTime { get => _fundsTime; set { _fundsTime = value; RaisePropertyChanged(nameof(FundsTime)); } }

        private void Set(ref double field, double value, string name)
        {
            // NaN never equals itself: compare with Equals so a repeated NaN raises nothing.
            if (field.Equals(value)) return;
            field = value;
            RaisePropertyChanged(name);
        }
    }
}
