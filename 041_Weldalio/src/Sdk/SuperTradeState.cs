using System.Data.Common;
using System.Data.SQLite;
using System.Windows;
using System.Xml.Serialization;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 记录独立超短界面重启前状态，记录在xml里
    /// </summary>
    public class SuperTradeState
    {
        /// <summary>
        /// 窗口尺寸大小
        /// </summary>
        public Size WindowSize { get; set; }
        /// <summary>
        /// 窗口状态
        /// </summary>
        public WindowState WindowState { get; set; }
        /// <summary>
        /// 动画过渡按钮状态
        /// </summary>
        public bool? IsShowAution { get; set; }
    }
}
