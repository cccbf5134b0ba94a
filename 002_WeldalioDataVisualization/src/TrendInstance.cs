/*
 * Provides one shared object that reads and writes the trend zoom lock flag and the zoom
 * configuration index through personal_center. GetInstance creates the object lazily under a lock
 * with a second null check, so concurrent first calls get one instance. The properties hold no
 * state of their own and go to the store on every access.
 */
using System;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    public class TrendInstance
    {
        private TrendInstance() { }
        private static object objLock = new object();
        private static TrendInstance _trendInstance = null;
        public static TrendInstance GetInstance()
        {
            if (_trendInstance == null)
            {
                lock (objLock)
                {
                    if (_trendInstance == null)
                    {
                        _trendInstance = new TrendInstance();
                    }
                }
            }
            return _trendInstance;
        }

        /// <summary>
        /// 获取和设置是否锁定分时缩放
        /// </summary>
        public bool IsLock
        {
            get
            {
                // A missing, empty or unparsable value reads as false, since TryParse leaves
                // islock false when it fails.
                string isLock = personal_center.instance.GetValue("lock_trend_zoom/islock");
                bool islock = false;
                if (!string.IsNullOrEmpty(isLock))
                {
                    bool.TryParse(isLock, out islock);
                }
                return islock;
            }
            set
            {
                // Stored as the text "True" or "False", which the getter's bool.TryParse reads
                // back.
                personal_center.instance.SetValue("lock_trend_zoom/islock", value.ToString(), true);
            }
        }

        /// <summary>
        /// 获取和设置缩放配置索引
        /// </summary>
        public int ZoomIndex
        {
            get
            {
                string indexString = personal_center.instance.GetValue("lock_trend_zoom/config_index");
                // Stays 1 when the stored value is missing, empty or not a valid Int32, because
                // the empty catch keeps this default.
                int zoomIndex = 1;
                if (!string.IsNullOrEmpty(indexString))
                {
                    try
                    {
                        zoomIndex = Convert.ToInt32(indexString);
                    }
                    catch (Exception)
                    {

                    }
                }
                return zoomIndex;
            }
            set
            {
                personal_center.instance.SetValue("lock_trend_zoom/config_index", value.ToString(), true);
            }
        }
    }
}
