using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;
using System;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 爪机相关逻辑
    /// </summary>
    class ClawManager : Singleton<ClawManager>, IClawManager
    {
        /// <summary>
        /// 布局是否加载成功(港股通左,沪港深右） default true
        /// </summary>
        public bool IsBoardingSuccess { get; set; } = true;

        /// <summary>
        /// No set-up; the defaults come from the property initialisers.
        /// </summary>
        public ClawManager()
        {

        }

        /// <summary>
        /// Lumi嵌入句柄
        /// </summary>
        public IntPtr EmbedHwnd { get; set; }

        /// <summary>
        /// Lumi是否已嵌入：有嵌入句柄即为嵌入
        /// </summary>
        public bool IsEmbed => EmbedHwnd != IntPtr.Zero;

        /// <summary>
        /// 爪机是否运行
        /// </summary>
        public bool IsLumiRun => false;

        /// <summary>
        /// 爪机登录成功
        /// </summary>
        public bool IsLoginSuccess { get; set; }

        /// <summary>
        /// 启动lumi
        /// </summary>
        public void LauncherLumi(bool bSilent)
        {
            // Does nothing, whatever the value of bSilent.
            return;
        }

        /// <summary>
        /// 关闭lumi
        /// </summary>
        public void LumiClosed()
        {
            return;
        }
    }
}
