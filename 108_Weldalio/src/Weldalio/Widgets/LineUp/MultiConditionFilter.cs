/*
 * Holds range filters per grid column and builds the distribution outline drawn above each range
 * slider. _dicFilterData keeps the stored GridRangeDataModel for each Field. FilterCollection
 * holds the single model currently being edited, and SummaryRowCollection holds the model whose
 * Points were last computed. UpdataFilterCondition is the entry point: it reuses a stored model or
 * creates a fresh 0–100 model. It then has UpdataPoint fill bounds, unit and points from the chart
 * data of IGridSummaryRowData. A new model is stored only when bAdd is set and chart data was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Text.Json.Serialization;
using Weldalio.Core;
using Weldalio.Sdk.LineUp;
using Weldalio.Sdk.ModuleModel;
using System.Collections.ObjectModel;
using Weldalio.Sdk;
using System.Windows;
using System.Linq;

namespace Weldalio.Widgets.LineUp
{
    public class MutilConditionFilter : BaseNotifyPropertyChanged
    {
        private IGridSummaryRowData _gridSummaryRowData;
        private ObservableCollection<GridRangeDataModel> _filterCollection { get; set; } = new ObservableCollection<GridRangeDataModel>();

        public ObservableCollection<GridRangeDataModel> FilterCollection
        {
            get => _filterCollection;
            set { _filterCollection = value; }
        }

        private ObservableCollection<GridRangeDataModel> _summaryRowCollection { get; set; } = new ObservableCollection<GridRangeDataModel>();

        public ObservableCollection<GridRangeDataModel> SummaryRowCollection
        {
            get => _summaryRowCollection;
            set { _summaryRowCollection = value; }
        }

        /// <summary>
        /// Maps each Field to its stored range. GetAllFilterCondition hands out this same instance,
        /// so changes a caller makes to it change the filter state here.
        /// </summary>
        private Dictionary<Field, GridRangeDataModel> _dicFilterData = new Dictionary<Field, GridRangeDataModel>(); 

        public MutilConditionFilter(IGridSummaryRowData gridSummaryRowData)
        {
            _gridSummaryRowData = gridSummaryRowData;
            
        }

        /// <summary>
        /// Clear and Add run on the existing collection, so bound views receive CollectionChanged
        /// rather than losing their binding; the collection never holds more than one model.
        /// </summary>
        public void SetCurrentFilterCondition(GridRangeDataModel filterData)
        {
            FilterCollection.Clear();
            FilterCollection.Add(filterData);
        }

        public GridRangeDataModel GetFilterConditionByField(Field field)
        {
            // TryGetValue leaves model null on a miss, so an unknown field returns null.
            _dicFilterData.TryGetValue(field, out var model);
            return model;
        }

        public void AddFilterCondition(Field field, GridRangeDataModel filterData)
        {
            _dicFilterData[field] = filterData;
        }

        public void RemoveFilterCondition(Field field)
        {
            if (_dicFilterData != null)
            {
                if (_dicFilterData.ContainsKey(field))
                {
                    _dicFilterData.Remove(field);
                }
            }
        }

        public void ClearSummaryData()
        {
            SummaryRowCollection.Clear();
        }

        /// <summary>
        /// Fills bounds, unit and an outline polygon into filterData. X runs from 0 to PointWidth -
        /// 20, y is 0 on the baseline, and bars rise into negative y.
        /// </summary>
        public void UpdataPoint(Field field, GridRangeDataModel filterData, double PointWidth, double PointHeight)
        {
            if (_gridSummaryRowData.TryGetChartData(field.FieldID, out ChartList chartData))
            {
                // DataDigits comes from the smaller absolute bound. Both bounds are then passed
                // through GetValueByNumberSegmentation with that same DataDigits, so they share
                // one segmentation.
                double segmentationValue = Math.Min(Math.Abs(chartData.MaxValue.Value), Math.Abs(chartData.MinValue.Value));
                var DataDigits = Weldalio.Sdk.ModuleModel.DataUnitsExtension.GetValueNumberSegmentation(segmentationValue, Weldalio.Sdk.ModuleModel.NumberSegmentation.FourSeg);

                double maxValue = chartData.MaxValue.Value;
                maxValue = maxValue.GetValueByNumberSegmentation(DataDigits);

                double minValue = chartData.MinValue.Value;
                minValue = minValue.GetValueByNumberSegmentation(DataDigits);

                // Floor and ceiling at two decimals widen the range so it still encloses the data,
                // e.g. min 1.234 becomes 1.23 and max 5.671 becomes 5.68. The next two lines reset
                // the selection to the full range, discarding any earlier StartValue or EndValue
                // on this model.
                filterData.MinValue = Math.Floor(minValue * 100) / 100;
                filterData.MaxValue = Math.Ceiling(maxValue * 100) / 100;
                filterData.StartValue = filterData.MinValue;
                filterData.EndValue = filterData.MaxValue;
                string unit = string.Empty;
                // On a miss TryGetValue sets unit to null, hence the null-or-empty test. In that
                // case the unit string comes from the segmentation chosen above.
                LineUpConfig.Instance.DicGridHeaderUnitFunction.TryGetValue(field.FieldID, out unit);
                filterData.Unit = ((unit == null) || (unit == string.Empty)) ? NumberSegmentation.NumberSegmentationNone.GetUintStringValue(DataDigits) : unit;

                filterData.Points.Clear();

                if (chartData.BucketValues == null || chartData.BucketValues.Count == 0)
                {
                    // With no buckets, four points 2 units above the baseline draw a flat line.
                    // For example, with PointWidth 220 they sit at x = 0, 10, 190 and 200.
                    filterData.Points.Add(new Point(0, -2));
                    filterData.Points.Add(new Point(10, -2));
                    filterData.Points.Add(new Point(PointWidth - 30.0, -2));
                    filterData.Points.Add(new Point(PointWidth - 20.0, -2));
                    // SummaryRowCollection is emptied first, so it only ever holds the model just
                    // computed.
                    _summaryRowCollection.Clear();
                    _summaryRowCollection.Add(filterData);

                    return;
                }

                // Buckets are spaced evenly. For example, with PointWidth 220 and 4 buckets dis is
                // 50, giving bucket points at x = 50, 100, 150 and 200; the last one shares x with
                // the closing baseline point.
                double dis = (PointWidth - 20.0) / chartData.BucketValues.Count;

                // Scales the tallest bucket to PointHeight. If every bucket is 0 the outline
                // stays flat on the baseline.
                double maxBucket = chartData.BucketValues.Max();
                // Worked example: with PointHeight 40 and a tallest bucket of 8, MastY is 5, so a
                // bucket of 3 is drawn 15 units high.
                double MastY = maxBucket != 0 ? PointHeight / maxBucket : 0;

                // The outline starts and ends on the baseline, so the filled shape closes along y
                // = 0.
                filterData.Points.Add(new Point(0, 0));
                int i = 1;
                foreach (double item in chartData.BucketValues)
                {
                    double y = item * MastY;
                    // A bucket too small to see is lifted by 2, e.g. y 0.5 becomes 2.5. Exactly
                    // zero stays on the baseline, and negative values are left unchanged.
                    if (y < 2 && y > 0)
                    {
                        y = 2 + y;
                    }
                    // Y is negated because screen y grows downward, so taller buckets rise above
                    // the baseline.
                    filterData.Points.Add(new Point(dis * i, -y));
                    i++;
                }

                filterData.Points.Add(new Point(PointWidth - 20.0, 0));

                _summaryRowCollection.Clear();
                _summaryRowCollection.Add(filterData);

            }
            else
            {
                // Without chart data filterData is left untouched. The previous summary is cleared
                // only when IsHqInst is false and is otherwise kept on display.
                if (!_gridSummaryRowData.IsHqInst)
                {
                    ClearSummaryData();
                }
            }
        }

        /// <summary>
        /// Makes the given field's filter current. bAdd decides whether a stored filter's points
        /// are recomputed and whether a new filter gets stored.
        /// </summary>
        public void UpdataFilterCondition(Field field, double PointWidth, double PointHeight, bool bAdd = false)
        {
            if (_dicFilterData.ContainsKey(field))
            {
                // A stored filter is recomputed only when bAdd is set; otherwise its saved bounds
                // and selection are shown as they are.
                if (bAdd)
                {
                    UpdataPoint(field, _dicFilterData[field], PointWidth, PointHeight);
                }
                // Clone is a MemberwiseClone, so edits to the value properties of the current copy
                // do not reach the stored model. Both copies still share the same Points
                // collection.
                SetCurrentFilterCondition((GridRangeDataModel)_dicFilterData[field].Clone());
            }
            else
            {
                string displayName = field.DisplayName;
                // A field without a DisplayName falls back to the name given by
                // FieldEx.GetFieldDisplayName.
                if (String.IsNullOrEmpty(displayName))
                {
                    displayName = Weldalio.Core.FieldEx.GetFieldDisplayName(field);
                }
                GridRangeDataModel filterData = new GridRangeDataModel
                {
                    MinValue = 0,
                    MaxValue = 100,
                    StartValue = 0,
                    EndValue = 100,
                    TitleText = displayName,
                };
                filterData.Points = null;
                filterData.Points = new System.Windows.Media.PointCollection();
                UpdataPoint(field, filterData, PointWidth, PointHeight);
                // UpdataPoint adds at least 3 points whenever chart data is found: 4 for empty
                // buckets, or bucket count + 2. Points stays empty when there is no data, so this
                // test stores the filter only when data existed.
                if (bAdd && filterData.Points.Count > 2)
                {
                    AddFilterCondition(field, filterData);
                }
                // A new filter is shown without cloning. When it was stored, FilterCollection and
                // _dicFilterData hold the same object.
                SetCurrentFilterCondition(filterData);
            }
        }

        public Dictionary<Field, GridRangeDataModel> GetAllFilterCondition()
        {
            return _dicFilterData;
        }

        public void ClearFilterCondition()
        {
            _dicFilterData.Clear();
        }

        /// <summary>
        /// Returns true only when a stored filter's selection differs from its bounds. An unstored
        /// field, or a stored one whose selection covers the full range, returns false.
        /// </summary>
        public bool IsFilterByField(Field field)
        {
            if (_dicFilterData.TryGetValue(field, out GridRangeDataModel gridRangeDataModel))
            {
                return (gridRangeDataModel.MaxValue != gridRangeDataModel.EndValue || gridRangeDataModel.MinValue != gridRangeDataModel.StartValue);
            }
            return false;
        }
    }

    /// <summary>
    /// Observable state for one field's range slider, where every setter raises PropertyChanged.
    /// StartValue, EndValue, the percentiles, HeadValue and TailValue are rounded to two decimals
    /// by formatting with "0.##" and parsing back, e.g. 3.14159 becomes 3.14. MinValue and MaxValue
    /// are stored unrounded. Only Unit and TitleText take part in JSON serialization.
    /// </summary>
    public class GridRangeDataModel : BaseNotifyPropertyChanged,ICloneable
    {
        private string _titleText;
        private double _startValue;
        private double _endValue;
        private double _maxValue;
        private double _minValue;
        private double _headPercentile;
        private double _tailPercentile;
        private bool _isSegmentation;
        private double _headValue;
        private double _tailValue;
        /// <summary>
        /// The outline polygon that UpdataPoint fills; it may be shared between a model and its
        /// clones.
        /// </summary>
        private System.Windows.Media.PointCollection _points;

        [JsonPropertyName("unit")]
        public string Unit { get; set; }

        [JsonPropertyName("titletext")]
        public string TitleText
        {
            get => _titleText;
            set
            {
                _titleText = value;
                RaisePropertyChanged("TitleText");
            }
        }

        [JsonIgnore]
        public double StartValue
        {
            get => _startValue;
            set
            {
                // Format and parse both use the current culture, so the round trip is consistent;
                // it drops any digits past the second decimal.
                _startValue = Double.Parse(value.ToString("0.##"));
                RaisePropertyChanged("StartValue");
            }
        }

        [JsonIgnore]
        public double EndValue
        {
            get => _endValue;
            set
            {
                _endValue = Double.Parse(value.ToString("0.##"));
                RaisePropertyChanged("EndValue");
            }
        }

        [JsonIgnore]
        public double MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                RaisePropertyChanged("MaxValue");
            }
        }

        [JsonIgnore]
        public double MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                RaisePropertyChanged("MinValue");
            }
        }

        [JsonIgnore]
        public double HeadPercentile
        {
            get => _headPercentile;
            set
            {
                _headPercentile = Double.Parse(value.ToString("0.##"));
                RaisePropertyChanged("HeadPercentile");
            }
        }

        [JsonIgnore]
        public double TailPercentile
        {
            get => _tailPercentile;
            set
            {
                _tailPercentile = Double.Parse(value.ToString("0.##"));
                RaisePropertyChanged("TailPercentile");
            }
        }

        [JsonIgnore]
        public bool IsSegmentation
        {
            get => _isSegmentation;
            set
            {
                _isSegmentation = value;
                RaisePropertyChanged("IsSegmentation");
            }
        }

        [JsonIgnore]
        public double HeadValue
        {
            get => _headValue;
            set
            {
                _headValue = Double.Parse(value.ToString("0.##"));
                RaisePropertyChanged("HeadValue");
            }
        }

        [JsonIgnore]
        public double TailValue
        {
            get => _tailValue;
            set
            {
                _tailValue = Double.Parse(value.ToString("0.##"));
                RaisePropertyChanged("TailValue");
            }
        }

        [JsonIgnore]
        public System.Windows.Media.PointCollection Points
        {
            get => _points;
            set
            {
                _points = value;
                RaisePropertyChanged("Points");
            }
        }

        /// <summary>
        /// _points starts out null, so every new instance gets its own empty PointCollection.
        /// </summary>
        public GridRangeDataModel()
        {
            if (this.Points == null)
            {
                this.Points = new System.Windows.Media.PointCollection();
            }
        }

        /// <summary>
        /// The copy is shallow: value fields are duplicated, while the Points reference is shared
        /// with the source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone() as GridRangeDataModel;
        }
    }
}
