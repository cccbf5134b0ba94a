/*
 * Holds the settings of a trend playback window: its size, whether it is normal or maximized, a
 * speed index, a nullable auction flag, the indicator packs shown and the right panel's
 * visibility. The constructor sets every default, so a new instance needs no further setup.
 */
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 执行走势播放时的状态模型，包含播放速度、下方指标等信息
    /// </summary>
    public class TrendPlaybackState
    {
        public TrendPlaybackState()
        {
            // The default window size is 1100 by 600 device-independent units.
            WindowSize = new Size(1100, 600);
            WindowState = WindowState.Normal;
            SpeedLevel = 120;
            // The property is nullable, but it starts as false rather than null.
            IsShowAution = false;
            // Playback starts with two packs, TrendAndMaPack then VolumePack.
            SelectedIndicators = new List<string> { IndicatorKeys.TrendAndMaPack, IndicatorKeys.VolumePack };
            RightGridVisibility = Visibility.Visible;
        }

        /// <summary>
        /// 走势播放窗口的大小
        /// </summary>
        public Size WindowSize { get; set; }

        /// <summary>
        /// 走势播放窗口正常还是最大化
        /// </summary>
        public WindowState WindowState { get; set; }

        /// <summary>
        /// 播放的速度berband里的索引
        /// </summary>
        public int SpeedLevel { get; set; }

        /// <summary>
        /// 是否显示集合竞价
        /// </summary>
        public bool? IsShowAution { get; set; }

        /// <summary>
        /// 显示的指标包列表
        /// </summary>
        public List<string> SelectedIndicators { get; set; }

        /// <summary>
        /// 右侧的五挡盘口、行情列表是否可见
        /// </summary>
        public Visibility RightGridVisibility { get; set; }
    }
}
