using System;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 快捷键
    /// </summary>
    public interface IRegisterHotKey : IWeldalioInterface
    {
        /// <summary>
        ///  注册老板键
        /// </summary>
        void RegisterBossKey(IntPtr hwnd);

        /// <summary>
        /// 判断老板键合法性
        /// </summary>
        bool BossKeyValid(string BossKey);

        /// <summary>
        ///  设置老板建
        /// </summary>
        string SetHotKey(Dictionary<string, bool> hotKeys);
    }
}
