/*
 * A bindable selection over a list of periods that exposes both an index and the selected Period,
 * and raises change notifications for both whenever either moves. The list is loaded lazily from
 * SimpleChartGroupViewModel.PeriodsCollection on first read, which is also when the constructor's
 * initial period is turned into an index.
 */
using Weldalio.Core;
using Weldalio.DataVisualization;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Weldalio.Plugins
{
    public class PeriodsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private Period _initPeriod;

        public PeriodsViewModel(Period initPeriod)
        {
            _initPeriod = initPeriod;
        }

        private List<Period> _periods;
        public List<Period> Periods
        {
            get
            {
                if (_periods == null)
                {
                    _periods = SimpleChartGroupViewModel.PeriodsCollection;
                    if (_initPeriod != null)
                    {
                        // IndexOf returns -1 when the initial period is absent, which makes
                        // SelectPeriod read as null until something sets a valid index.
                        SelectedIndex = _periods.IndexOf(_initPeriod);
                    }
                }
                return _periods;
            }
            set
            {
                if (Equals(_periods, value)) return;

                if (value == null) return;
                // A list with equal contents is ignored too, so rebinding the same periods does
                // not renotify the selection; a null value is ignored rather than clearing the
                // list.
                if (_periods != null && _periods.SequenceEqual(value)) return;

                _periods = value;
                OnPropertyChanged(nameof(SelectPeriod));
                OnPropertyChanged();
            }
        }

        private int _selectedIndex = 0;
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex == value) return;
                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectPeriod));
                OnPropertyChanged();
            }
        }
        public Period SelectPeriod
        {
            get
            {
                if (SelectedIndex >= 0 && SelectedIndex < Periods.Count)
                {
                    return Periods[SelectedIndex];
                }
                return null;
            }
            set
            {
                if (SelectPeriod == value) return;
                if (Periods != null && value != null && Periods.Count > 0)
                {
                    int index = Periods.IndexOf(value);
                    // A period that is not in the list falls back to index 0 rather than -1; a
                    // null value changes nothing but still raises the notification.
                    SelectedIndex = index >= 0 ? index : 0;
                }
                OnPropertyChanged();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
