using System;
using Weldalio.Sdk;
using Weldalio.Interface;

namespace Weldalio.Common
{
    /// <summary>
    /// Singleton that holds the candle-chart zoom index. The index is persisted in personal_center
    /// and not cached.
    /// </summary>
    public class CandleDataManager
    {
        static object _objLock = new object();
        static CandleDataManager _candleInstance = null;
        public bool FirstLoadZoomIndex { get; set; } = true;

        private CandleDataManager() { }

        /// <summary>
        /// Double-checked lock, so concurrent first calls create a single instance.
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
        /// k线缩放下标 修改立马记录（zoombar拖动结束、蜡烛图滚动结束）
        /// </summary>
        public int ZoomIndex
        {
            get
            {
                // Read from settings on every access, so a value written elsewhere is seen at
                // once.
                var index = personal_center.instance.GetValue("lock_candle_zoom/config_index");
                var shrink_index = ChartHelpers.DefaultZoomIndex;
                if (!string.IsNullOrEmpty(index))
                {
                    try
                    {
                        // A non-numeric or out-of-range value is ignored and the default zoom
                        // index is used instead.
                        shrink_index = Convert.ToInt32(index);
                    }
                    catch (Exception)
                    {
                    }
                }
                return shrink_index;
            }
            set
            {
                personal_center.instance.SetValue("lock_candle_zoom/config_index", value.ToString());
            }
        }


    }
}
