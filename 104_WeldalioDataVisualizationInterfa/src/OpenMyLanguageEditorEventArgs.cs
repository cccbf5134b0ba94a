/*
 * Carries what is needed to open an editor for an indicator: its name, the indicator manager, pack
 * flags, and the pack and page names.
 */
using System;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 打开我的语言公式、打开 Python编辑器 事件参数
    /// </summary>
    public class OpenMyLanguageEditorEventArgs : EventArgs
    {
        /// <summary>
        /// All eight values are fixed once constructed. The manager reference is stored as given,
        /// so the handler works with the caller's instance.
        /// </summary>
        public OpenMyLanguageEditorEventArgs(string indicatorName, IIndicatorManage indicatorManager, bool isSystemPack,bool isMainPack, bool isMyLanguagePack,bool isPythonPack, string packName, string pageName)
        {
            IndicatorName = indicatorName;
            IndicatorManage = indicatorManager;
            IsSystemPack = isSystemPack;
            IsMainPack = isMainPack;
            IsMyLanguagePack = isMyLanguagePack;
            IsPythonPack = isPythonPack;
            PackName = packName;
            PageName = pageName;
        }

        public string IndicatorName { get; }
        public IIndicatorManage IndicatorManage { get; }
        public bool IsSystemPack { get; }
        public bool IsMainPack { get; }
        public bool IsMyLanguagePack { get; }
        public bool IsPythonPack { get; }
        public string PackName { get; }
        public string PageName { get; }
    }
}
