using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Base for indicator series: subclasses fill visualList, compute plot data for a security, and
    /// attach their visuals to a chart container.
    /// </summary>
    public abstract class IndicatorsBaseDataHandler : BaseDataHandler
    {
        public bool IsVisible { set; get; } = true;
        public List<IPaintDrawingVisual> visualList = new List<IPaintDrawingVisual>();
        public abstract void ClearData();
        public abstract void CalcPlotData(Security calSecurity, bool isPush = false);
        public abstract void InitVisual(IGetContainer chart);
        public abstract void InitVisualParameter();

        public virtual string PackKey { get; set; }
        public virtual string Display_name { get; set; }
        public virtual string PackName { get; set; }
        public virtual bool IsNeedRequestOtherData { get; set; }

        public virtual async System.Threading.Tasks.Task RequestOtherData() { }
        public virtual void StopDataPush() { }

        public virtual void RemoveVisual(IGetContainer chart) { }

        public virtual void SetYAxisHandler(YAxisHandler yhandler) { }

        /// <summary>
        /// 获取输入区间的转换后的区间
        /// </summary>
        public virtual void ConvertMinMaxY(double minValue, double maxValue, out double minValueConvert, out double MaxValueConvert)
        {
            minValueConvert = 0;
            MaxValueConvert = 0;
            // double.MaxValue and double.MinValue are the untouched seeds of a running min/max
            // scan, so an empty scan or NaN bound collapses to 0 instead of spreading to the axis.
            if (minValue == double.MaxValue || double.IsNaN(minValue))
            {
                minValue = 0;
            }
            if(maxValue == double.MinValue || double.IsNaN(maxValue))
            {
                maxValue = 0;
            }

            // The base conversion is the identity apart from that sanitising; overrides may remap
            // the range, for example to percentages.
            minValueConvert = minValue;
            MaxValueConvert = maxValue;
        }
    }
}
