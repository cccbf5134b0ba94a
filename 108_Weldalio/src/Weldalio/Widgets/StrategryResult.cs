/*
 * Holds what a strategy run returns: a list of securities, its update time, and a reset-or-reload
 * flag, with no logic of its own.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;


namespace Weldalio.Widgets
{
    public class StrategryResult
    {
        public List<Security> securities // 策略文件返回的结果
        {
            get; set;
        }
        public DateTime lasted_update_time // 策略文件返回的更新时间
        {
            get; set;
        }

        public bool NeedReset // 是否需要重置数据或者重新加载策略
        { get; set; }
    }
}
