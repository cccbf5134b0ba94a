/*
 * Abstract base for indicator panels. It carries a visibility flag and a list of drawing visuals,
 * and declares the clear, calculate and visual-setup steps each indicator implements. Optional
 * data-request, push and axis hooks default to doing nothing. It also gives number formatting
 * helpers that scale money and volume into 万, 亿 and 万亿 units.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization
{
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
            if (minValue == double.MaxValue || double.IsNaN(minValue))
            {
                minValue = 0;
            }
            if(maxValue == double.MinValue || double.IsNaN(maxValue))
            {
                maxValue = 0;
            }

            minValueConvert = minValue;
            MaxValueConvert = maxValue;
        }

        /// <summary>
        /// Scales by the largest unit the absolute value reaches and keeps two decimals, then
        /// restores the sign. For example, 123456789 gives "1.23亿", -25000 gives "-2.50万", 999
        /// gives "999.00", and exactly 1e8 gives "1.00亿". NaN gives an empty string.
        /// </summary>
        protected string MakeUnit(double money)
        {
            double abs = Math.Abs(money);
            string unit = "";
            if (double.IsNaN(abs))
            {
                unit = string.Empty;
            }
            else if (abs >= 1e12)
            {
                unit = (abs / 1e12).ToString("F2") + "万亿";
            }
            else if (abs >= 1e8 && abs < 1e12)
            {
                unit = (abs / 1e8).ToString("F2") + "亿";
            }
            else if (abs >= 10000 && abs < 1e8)
            {
                unit = (abs / 10000).ToString("F2") + "万";
            }
            else
            {
                unit = abs.ToString("F2");
            }
            if (money < 0)
            {
                unit = "-" + unit;
            }
            return unit;
        }

        /// <summary>
        /// A volume with the unit its size takes, as MakeUnit gives amounts: 万 from 10000, 亿 from
        /// 1e8, else the whole number.
        /// </summary>
        protected string MakeVolumeUnit(double volume)
        {
            double abs = Math.Abs(volume);
            // Below 10000 it prints the whole number with its sign. For example, -500 gives
            // "-500", and 9999.6 rounds to "10000" while still under the threshold. From 10000
            // upward it defers to MakeUnit, so 12000 gives "1.20万".
            return abs < 10000 ? (double.IsNaN(abs) ? string.Empty : volume.ToString("F0")) : MakeUnit(volume);
        }
    }
}
