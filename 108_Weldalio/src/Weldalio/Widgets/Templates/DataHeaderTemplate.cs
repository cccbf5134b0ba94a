/*
 * Keeps chart header labels keyed by series name and fills them with formatted Y values.
 * DataHeaderTemplate owns the key-to-label map. DefaultDataHeaderTemplate also docks each label
 * into a single DockPanel, returned as its layout, and listens to the chart's intersection events
 * to show the values under the cursor. SetDefaultHeaderData stores default texts that
 * ResetHeaderData restores, and Separate drops the intersection subscription.
 */
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.Templates
{
    /// <summary>
    /// 头模板基类
    /// </summary>
    public abstract class DataHeaderTemplate : ChartTemplate
    {
        /// <summary>
        /// Keyed by the same series key used in intersection data; ChangeHeader replaces this
        /// dictionary instance rather than editing it.
        /// </summary>
        protected Dictionary<string, SeriesDataLabel> Labels = new Dictionary<string, SeriesDataLabel>();
        public DataHeaderTemplate(ChartPack chart) : base(chart) { }

        public override TemplateStyle TemplateStyle { get; set; }

        public virtual void AddHeader(string key, SeriesDataLabel headerItem)
        {
            // Overwrites any label already stored under the same key.
            Labels[key] = headerItem;
        }

        public virtual void RemoveHeader(string key)
        {
            // Null, empty and unknown keys are ignored.
            if (!string.IsNullOrEmpty(key) && Labels.TryGetValue(key, out var label))
            {
                Labels.Remove(key);
            }
        }
        /// <summary>
        /// 用于绘图区之间变更时，替换头名称
        /// </summary>
        public void ChangeHeader(string old_key, string new_key)
        {
            // Rebuilds the map with old_key renamed to new_key. If new_key is already present
            // under another key, ToDictionary throws on the duplicate; an unknown old_key leaves
            // the keys unchanged.
            Labels = Labels.ToDictionary(it => it.Key == old_key ? new_key : it.Key, it => it.Value);
            if (Labels.ContainsKey(new_key))
            {
                Labels[new_key].SetLabelTitle(new_key);
            }
        }
        /// <summary>
        /// Builds a new list on each read, so changing the list does not change the headers.
        /// </summary>
        public List<SeriesDataLabel> Children => Labels.Values.ToList();

    }
    /// <summary>
    /// 默认头模板--循环添加头数据
    /// </summary>
    public class DefaultDataHeaderTemplate : DataHeaderTemplate
    {
        /// <summary>
        ///item1与item2之间的padding
        /// </summary>
        public double Interval { get; set; }
        /// <summary>
        /// Starts true to match the subscription the constructor makes.
        /// </summary>
        private bool _intersectEnable = true;

        /// <summary>
        /// LastChildFill false keeps the last docked label at its own width instead of stretching
        /// it.
        /// </summary>
        public DockPanel dock_main { get; } = new DockPanel() { LastChildFill = false };

        public DefaultDataHeaderTemplate(ChartPack chart) : base(chart)
        {
            chart.Intersection.IntersectChanged += Intersection_IntersectChanged;
        }
        /// <summary>
        /// 表头显示数据
        /// </summary>
        public bool IntersectEnabled
        {
            get => _intersectEnable;
            set
            {
                // Only an actual change touches the subscription; enabling removes the handler
                // before adding it, so it is never attached twice.
                if ((_intersectEnable ^ value))
                {
                    if (value)
                    {
                        Chart.Intersection.IntersectChanged -= Intersection_IntersectChanged;
                        Chart.Intersection.IntersectChanged += Intersection_IntersectChanged;
                    }
                    else
                    {
                        Chart.Intersection.IntersectChanged -= Intersection_IntersectChanged;
                    }
                }
                _intersectEnable = value;
            }
        }
        public override string TemplateName => "默认头模板";

        public void Intersection_IntersectChanged(Dictionary<string, SeriesData> data)
        {
            // Passed to each label that gets no value, telling it whether the intersection
            // produced any data at all.
            bool noEmptyData = data.Count > 0;
            foreach (var kv in Labels)
            {
                if (data.TryGetValue(kv.Key, out var serieData))
                {
                    // Only a good double value is shown, formatted by that series' Y-axis display
                    // scheme; missing keys, bad values and non-double values fall through to
                    // ToNullOrDefault.
                    if (serieData.YValue is Value<double> v && !v.IsBad)
                    {
                        var newData = data[kv.Key].AxisY.ValueDisplayScheme.GetTextFull(v);
                        kv.Value.SetData(newData);
                        continue;
                    }
                }
                kv.Value.ToNullOrDefault(noEmptyData);
            }
        }
        public void SetDefaultHeaderData(Dictionary<string, SeriesData> data)
        {
            // Walks the incoming data, not the labels. Keys without a label are skipped because
            // serieData is null, and a label whose value is bad gets ToNullOrDefault(true) instead
            // of a new default.
            foreach (var kv in data)
            {
                if (Labels.TryGetValue(kv.Key, out var serieData))
                {
                    if (kv.Value.YValue is Value<double> v && !v.IsBad)
                    {
                        var newData = data[kv.Key].AxisY.ValueDisplayScheme.GetTextFull(v);
                        serieData.DefaultData = newData;
                        continue;
                    }
                }
                serieData?.ToNullOrDefault(true);
            }
        }
        public void ResetHeaderData()
        {
            foreach (var kv in Labels)
            {
                kv.Value.SetDefaultData();
            }
        }

        public override void Separate()
        {
            base.Separate();
            Chart.Intersection.IntersectChanged -= Intersection_IntersectChanged;
        }
        /// <summary>
        /// Returns the same panel on every call; AddHeader fills it.
        /// </summary>
        public override FrameworkElement CreateLayout()
        {
            return dock_main;
        }

        public override void AddHeader(string key, SeriesDataLabel headerItem)
        {
            // Replacing an existing key removes its old element first, so the panel never holds
            // two labels for one key.
            RemoveHeader(key);
            // Each label after the first gets Interval as its left margin: with Interval 8 and
            // three labels, the second and third each start 8 units after their neighbour. The
            // count is taken after the removal, so replacing the only label treats it as the
            // first.
            if (Labels.Count >= 1)
            {
                headerItem.Margin = new Thickness(Interval, 0, 0, 0);
            }
            dock_main.AddChild(headerItem);
            base.AddHeader(key, headerItem);
        }
        public override void RemoveHeader(string key)
        {
            if (Labels.TryGetValue(key, out var header))
            {
                dock_main.Children.Remove(header);
            }
            base.RemoveHeader(key);
        }

    }
}
