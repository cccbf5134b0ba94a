/*
 * View models for the market checkbox filter. GridCodeFilterDataModel is one market row holding a
 * name, a security count, a fill brush and a checked state. Its checkbox handlers are forwarded
 * through CheckedChangedEvent. MutilMarketFilter builds these rows the first time InitUIShow runs
 * and only refreshes them on later calls. It takes counts and selection from BarChartBase counters
 * keyed by FilterMarketType, and names and colours from two static maps. It also keeps a per-field
 * GridRangeDataModel dictionary with add, remove and clear.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text.Json.Serialization;
using Weldalio.Core;
using Weldalio.Sdk.LineUp;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Windows;
using Weldalio.Sdk;
using System.IO;
using System.Windows.Input;
using Image = System.Windows.Controls.Image;
using Path = System.Windows.Shapes.Path;
using Weldalio.Core.Interfaces;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// One market row; every setter raises PropertyChanged so the bound row updates.
    /// </summary>
    public class GridCodeFilterDataModel : BaseNotifyPropertyChanged
    {
        private FilterMarketType _market;
        private string _name;
        private int _amount;
        private Brush _fillColor;
        private string _fillBrushKey;
        private bool _isChecked;

        /// <summary>
        /// The JSON keys are the underscore-prefixed backing-field names, not the property names.
        /// </summary>
        [JsonPropertyName("_market")]
        public FilterMarketType Market
        {
            get => _market;
            set
            {
                _market = value;
                this.RaisePropertyChanged("Market");
            }
        }
        [JsonPropertyName("_name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        [JsonPropertyName("_amount")]
        public int Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                this.RaisePropertyChanged("Amount");
            }
        }

        [JsonPropertyName("_fillColor")]
        public Brush FillColor
        {
            get => _fillColor;
            set
            {
                _fillColor = value;
                this.RaisePropertyChanged("FillColor");
            }
        }

        /// <summary>
        /// InitUIShow sets only FillColor; FillBrushKey is not assigned anywhere shown here.
        /// </summary>
        [JsonPropertyName("_fillBrushKey")]
        public string FillBrushKey
        {
            get => _fillBrushKey;
            set
            {
                _fillBrushKey = value;
                this.RaisePropertyChanged("FillBrushKey");
            }
        }

        [JsonPropertyName("_isChecked")]
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                this.RaisePropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// The parameter carries the new checked state.
        /// </summary>
        public delegate void CheckedChange(bool IsChceked);

        public event CheckedChange CheckedChangedEvent;

        /// <summary>
        /// Fires with a fixed true rather than reading IsChecked. With no subscribers nothing
        /// happens.
        /// </summary>
        public void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckedChangedEvent?.Invoke(true);
        }

        public void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Fires with a fixed false rather than reading IsChecked. With no subscribers nothing
            // happens.
            CheckedChangedEvent?.Invoke(false);
        }
    }

    public class MutilMarketFilter : BaseNotifyPropertyChanged
    {
        private ObservableCollection<GridCodeFilterDataModel> _marketFilter { get; set; } = new ObservableCollection<GridCodeFilterDataModel>();

        public ObservableCollection<GridCodeFilterDataModel> MarketFilterCollection
        {
            get => _marketFilter;
            set { _marketFilter = value; }
        }

        /// <summary>
        /// Theme brush key for each market. The map is static, so all instances share it, and
        /// replacing it affects every filter.
        /// </summary>
        public static Dictionary<FilterMarketType, string> _marketsColor { get; set; } = new Dictionary<FilterMarketType, string>
        {
            { FilterMarketType.MarketSH, BrushKeys.Blue5 },
            { FilterMarketType.MarketSZ, BrushKeys.Orange5 },
            { FilterMarketType.MarketCYB, BrushKeys.Yellow5 },
            { FilterMarketType.MarketKCB, BrushKeys.Purple5 },
            { FilterMarketType.MarketBJ, BrushKeys.Pink6 },

        };
        /// <summary>
        /// Resource key for each market name. First-time rows are created by enumerating this map,
        /// one per entry.
        /// </summary>
        public static Dictionary<FilterMarketType, string> _marketsName { get; set; } = new Dictionary<FilterMarketType, string>
        {
            { FilterMarketType.MarketSH, "SecurityGrid.ShanghaiStockA" },
            { FilterMarketType.MarketSZ, "SecurityGrid.ShenzhenStockA" },
            { FilterMarketType.MarketCYB, "SecurityGrid.cyb" },
            { FilterMarketType.MarketKCB, "SecurityGrid.kcb" },
            { FilterMarketType.MarketBJ, "SecurityGrid.USTM" },

        };

        /// <summary>
        /// Range filters keyed by Field, separate from the dictionary in MutilConditionFilter.
        /// </summary>
        private Dictionary<Field, GridRangeDataModel> _dicFilterData = new Dictionary<Field, GridRangeDataModel>();

        public MutilMarketFilter()
        {
        }

        /// <summary>
        /// Once rows exist, later calls only update their Amount and IsChecked; no rows are added
        /// or removed afterwards.
        /// </summary>
        public void InitUIShow(Dictionary<FilterMarketType, BarChartBase> dicSecurities)
        {
            if (MarketFilterCollection.Count > 0)
            {
                foreach (var item in MarketFilterCollection)
                {
                    // A market missing from dicSecurities keeps its previous Amount and IsChecked.
                    if (dicSecurities.TryGetValue(item.Market, out var barChartBase))
                    {
                        item.Amount = barChartBase.Amount;
                        item.IsChecked = barChartBase.IsSelected;
                    }
                }
            }
            else
            {
                MarketFilterCollection.Clear();
                foreach (var iter in _marketsName)
                {
                    // The TextBlock serves only to resolve the localized name through set_ui_text;
                    // its Text is copied into the row.
                    TextBlock nameUi = new TextBlock();
                    nameUi.set_ui_text(iter.Value);
                    GridCodeFilterDataModel model = new GridCodeFilterDataModel()
                    {
                        Name = nameUi.Text,
                        Market = iter.Key,
                    };
                    // A market missing from dicSecurities starts with Amount 0 and unchecked.
                    if (dicSecurities.TryGetValue(iter.Key, out var barChartBase))
                    {
                        model.IsChecked = barChartBase.IsSelected;
                        model.Amount = barChartBase.Amount;
                    }
                    if (_marketsColor.TryGetValue(iter.Key, out var key))
                    {
                        // Reads the brush from the theme using the market's key.
                        model.FillColor = Weldalio.UI.Theme.Brushes[key];
                    }
                    MarketFilterCollection.Add(model);
                }
            }
        }

        /// <summary>
        /// Overwrites any filter already stored for the field.
        /// </summary>
        public void AddFilterCondition(Field field, GridRangeDataModel filterData)
        {
            _dicFilterData[field] = filterData;
        }

        public void RemoveFilterCondition(Field field)
        {
            if (_dicFilterData.ContainsKey(field))
            {
                _dicFilterData.Remove(field);
            }
        }

        /// <summary>
        /// Both arguments are ignored; every stored filter is removed.
        /// </summary>
        public void ClearFilterCondition(Field field, GridRangeDataModel filterData)
        {
            _dicFilterData.Clear();
        }
    }
}
