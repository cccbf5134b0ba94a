/*
 * Plain settings object passed to IWindowsService.MakeNotifyWindow. Its public fields default to a
 * 310 by 110 window, with the main button on the left and IsContentKey set.
 */
using System.Windows;

namespace Weldalio.Notification
{
    public class NotifyWindowStyle
    {
        /// <summary>
        /// 提示文本
        /// </summary>
        public string ShowText;
        public string LeftText;
        public string RightText;
        public string IconKey;
        public bool IsContentKey = true;

        /// <summary>
        /// 主按钮是否在左侧
        /// </summary>
        public bool IsMainOnLeft = true;

        public double Width = 310;
        public double Height = 110;
    }
}
