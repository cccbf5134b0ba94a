/*
 * Keeps process-wide candle chart state in one lazily created instance: a first-load flag for the
 * zoom index, lists of swap contracts per security kept separately for day and minute periods, the
 * drag mode, and a zoom index stored through personal_center under a fixed key. The zoom index is
 * never cached, so each read goes back to that store and each write saves the value as text.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// K线数据相关业务
    /// 比如拖拽模式、bar数量等
    /// </summary>
    public class CandleDataManager
    {
        private static object _objLock = new object();

        private static CandleDataManager _candleInstance = null;
        public bool FirstLoadZoomIndex { get; set; } = true;
        public Dictionary<Security, List<SwapContractInfo>> DayPeriodSwapMonthInfo = new Dictionary<Security, List<SwapContractInfo>>();
        public Dictionary<Security, List<SwapContractInfo>> MinutePeriodSwapMonthInfo = new Dictionary<Security, List<SwapContractInfo>>();

        private CandleDataManager() { }

        /// <summary>
        /// The null check is repeated after the lock is taken, so a caller that waited on the lock
        /// returns the instance another caller just built instead of building a second one.
        /// </summary>
        public static CandleDataManager GetInstance()
        {
            if (_candleInstance == null)
            {
                lock (_objLock)
                {
                    if (_candleInstance == null)
                    {
                        _candleInstance = new CandleDataManager();
                    }
                }
            }


            return _candleInstance;
        }

        /// <summary>
        /// 私人中心保存缩放比例
        /// </summary>
        public int ZoomIndex
        {
            get
            {
                //此值表示公共缩放比例
                var val = personal_center.instance.GetValue("lock_candle_zoom/config_index");
                // This default is returned when the stored value is empty or missing, or when
                // Convert.ToInt32 throws. For example, "abc" or a number beyond the int range both
                // give ChartHelpers.defaultZoomIndex.
                int index = ChartHelpers.defaultZoomIndex;

                if (!string.IsNullOrEmpty(val))
                {
                    try
                    {
                        index = Convert.ToInt32(val);
                    }
                    catch (Exception) { }
                }
                return index;
            }
            set
            {

                personal_center.instance.SetValue("lock_candle_zoom/config_index", value.ToString(), true);
            }
        }

        public CandleDragMode KLineDragMode { get; set; }
    }
}
