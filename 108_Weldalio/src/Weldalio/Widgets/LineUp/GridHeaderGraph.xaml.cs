/*
 * Draws a column header graph with a range slider, labels its minimum and maximum from the
 * column's data, and pushes the slider's range into both a local multi-condition filter and the
 * shared filter manager. The local filter is the control's data context. It is recomputed from the
 * Field in Tag and the current size on resize, replot and language change, while the bottom
 * GraphBottomHeight pixels are kept for labels. After each recompute the peak labels are
 * refreshed, which can ask the grid to widen the column so both labels fit.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// GridHeaderGraph.xaml 的交互逻辑
    /// </summary>
    public partial class GridHeaderGraph : UserControl, IGridHeaderReplot
    {
        /// <summary>
        /// Height in pixels kept under the plot for the labels; the histogram header also uses it
        /// to place its baseline.
        /// </summary>
        public const int GraphBottomHeight = 20;
        private ISetGridColumnWidth _setGridColumnWidth;
        private MutilConditionFilter _mutilConditionFilter;
        private IGridHeaderFilterManager _gridHeaderFilterManager;
        private IGridSummaryRowData _gridSummaryRowData;
        public GridHeaderGraph(IGridSummaryRowData gridSummaryRowData, IGridHeaderFilterManager manager, ISetGridColumnWidth setGridColumnWidth)
        {
            InitializeComponent();
            _mutilConditionFilter = new MutilConditionFilter(gridSummaryRowData);
            _gridSummaryRowData = gridSummaryRowData;
            _setGridColumnWidth = setGridColumnWidth;
            _gridHeaderFilterManager = manager;
            this.SizeChanged += GridHeaderGraph_SizeChanged;
            this.DataContext = _mutilConditionFilter;
            this.IsVisibleChanged += GridHeaderGraph_IsVisibleChanged;
        }

        private void GridHeaderGraph_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The language handler is attached only while the control is visible and detached when
            // it is hidden, so a hidden header does not recompute, and each show is paired with
            // one hide.
            if (IsVisible)
            {
                Languages.LanguageChanged += Languages_LanguageChanged;
            }
            else
            {
                Languages.LanguageChanged -= Languages_LanguageChanged;
            }
        }
        private void GridHeaderGraph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _mutilConditionFilter.UpdataFilterCondition(this.Tag as Field, this.ActualWidth, this.ActualHeight - GraphBottomHeight, true);
            SetPeakLable();
        }
        public void SetPeakLable()
        {
            // Labels are filled only when a first summary row exists and has points; the first
            // filter range then supplies the bounds, e.g. max 12.346 with unit "%" shows "12.35%".
            // NaN bounds show "--" and skip the width check, and no data blanks both labels.
            if (_mutilConditionFilter.SummaryRowCollection.Count > 0
                && _mutilConditionFilter.SummaryRowCollection[0] != null
                && _mutilConditionFilter.SummaryRowCollection[0].Points.Count > 0)
            {
                var max = _mutilConditionFilter.FilterCollection[0].MaxValue;
                var min = _mutilConditionFilter.FilterCollection[0].MinValue;
                string unit = _mutilConditionFilter.FilterCollection[0].Unit;
                if (Double.IsNaN(max) || Double.IsNaN(min))
                {
                    this.maxLabel.Content="--";
                    this.minLabel.Content="--";
                    return;
                }
                this.maxLabel.Content = max.ToString("F2") + unit;
                this.minLabel.Content = min.ToString("F2") + unit;
                ResizeHeaderWidth();
            }
            else
            {
                this.maxLabel.Content = "";
                this.minLabel.Content = "";
            }
        }

        public void ResizeHeaderWidth()
        {
            // Both label texts are measured at the chart label font, and the column must fit them
            // plus 26 pixels of spacing. For example, widths of 40 and 30 need 96, so a 90-pixel
            // header asks for 96 while a wider one is left alone.
            var maxVlaue =ChartHelpers.GetFormattedText(this.maxLabel.Content.ToString(), UI.Theme.Brushes[BrushKeys.Gray8],ChartHelpers.LabelFontSize);
            var minValue = ChartHelpers.GetFormattedText(this.minLabel.Content.ToString(), UI.Theme.Brushes[BrushKeys.Gray8], ChartHelpers.LabelFontSize);
            double twoLabewWidth = maxVlaue.Width + minValue.Width + 10 + 16;
            if (this.ActualWidth < twoLabewWidth)
            {
                _setGridColumnWidth.SetGridColumnWidthByField(this.Tag as Field, twoLabewWidth);
            }
        }

        public void Replot()
        {
            if (this.IsVisible == true)
            {
                // With fewer than two source securities, or when IsHqInst is false, old conditions
                // and summary data are cleared before the recompute. A null security list makes
                // the comparison false and clears nothing.
                if (_gridHeaderFilterManager.GetSourceSecuritys()?.Count < 2 || _gridSummaryRowData.IsHqInst == false)
                {
                    _mutilConditionFilter.ClearFilterCondition();
                    _mutilConditionFilter.ClearSummaryData();
                }
                _mutilConditionFilter.UpdataFilterCondition(this.Tag as Field, this.ActualWidth, this.ActualHeight - GraphBottomHeight, true);
                SetPeakLable();
            }
        }

        private void WeldalioRange_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var weldalioRange = sender as WeldalioSilderRangePlus;
            var field = this.Tag as Field;
            // A slider dragged back to its full range means no filtering, so the field's condition
            // is removed locally and from the manager. Any narrower range first overwrites the
            // field's existing range model with the new start and end, and then both the local
            // filter and the manager are told to add it.
            if (weldalioRange.Maximum == weldalioRange.ValueEnd && weldalioRange.Minimum == weldalioRange.ValueStart)
            {
                _mutilConditionFilter.RemoveFilterCondition(field);
                _gridHeaderFilterManager?.RemoveFilterCondition(field);
            }
            else
            {
                var max = weldalioRange.ValueEnd;
                var min = weldalioRange.ValueStart;
                GridRangeDataModel rangeDataModel = _mutilConditionFilter.GetFilterConditionByField(field);
                if (rangeDataModel != null)
                {
                    rangeDataModel.StartValue = min;
                    rangeDataModel.EndValue = max;
                }
                _mutilConditionFilter.AddFilterCondition(field, rangeDataModel);
                _gridHeaderFilterManager?.AddFilterCondition(field, rangeDataModel);
            }
        }

        public void Languages_LanguageChanged(string id)
        {
            if (this.IsVisible == true)
            {
                _mutilConditionFilter.UpdataFilterCondition(this.Tag as Field, this.ActualWidth, this.ActualHeight - GraphBottomHeight, true);
                // The filter is recomputed on every language change while the control is visible,
                // but the labels are only rewritten when IsHqInst is true.
                if (_gridSummaryRowData.IsHqInst == true)
                {
                    SetPeakLable();
                }
            }
        }

    }


}
