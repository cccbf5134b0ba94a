/*
 * Plain data holders for indicator import. IndicatorFileInfo keeps one indicator file's pack name,
 * display name, path, type and Python flag in private fields that only its constructor sets.
 * IndicatorPackInfo exposes one indicator folder's name and kind flags as public fields.
 */
using Weldalio.UI;
using System;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 单指标文件信息类
    /// </summary>
    public class IndicatorFileInfo
    {
        private string PackName;//所属包名，单文件导入时为空，由功能库导入时为包名，复权库导入时也为包名
        private string ShowName;//展示名，编辑器文件名，单文件导入时为全名，由功能库导入时为功能名，复权库导入时为完整名
        private string FilePath;//完整文件路径
        private DataVisualization.IndicatorType Type;//类型，普通指标、策略指南针、形态指南针，用于对应不同主图指标分类
        private bool IsPythonIndex = true;
        /// <summary>
        /// Every field is overwritten here, so the true initializer on IsPythonIndex never outlasts
        /// construction.
        /// </summary>
        public IndicatorFileInfo(string pack, string show, string path, DataVisualization.IndicatorType ty, bool isPython)
        {
            this.PackName = pack;
            this.ShowName = show;
            this.FilePath = path;
            this.Type = ty;
            this.IsPythonIndex = isPython;
        }
    }

    /// <summary>
    /// 单指标文件夹信息类
    /// </summary>
    public class IndicatorPackInfo
    {
        public string PackName = "";//显示名，单指标文件夹名/路径名，修改后也有显示名加_diy后缀
        public bool IsMainPack;    //是否为普通指标目录，非普通指标文件夹均可以修改为diy文件夹
        public bool IsDiyPack;    //是否为diy目录，指标导入窗口中目录名有diy后缀的名称
        public bool IsTxt;    //是否txt文件夹
        public bool IsFromIndexMarket;//是否来自指标市场
        public bool IsPythonPack;//是否是Python文件夹
        public bool IsMyLanguageSyntax;//是否合HevoScript文件夹
        public bool IsStrategySyntax;//是否是策略文件夹
        public bool IsPatternSyntax;//是否是形态文件夹
        public bool IsPineScriptSyntax;//是否是pinescript文件夹
        public string MyLanguageGroupName { get; set; }
        /// <summary>
        /// Only the name and the first four flags are required; market origin and the strategy,
        /// pattern and Pine Script flags default to false, and MyLanguageGroupName is not set here
        /// and stays null until assigned.
        /// </summary>
        public IndicatorPackInfo(string name, bool ismain, bool isdiy, bool is_python,bool isMyLanguage, bool isfromindexamrket = false, bool isStrategySyntax= false, bool isPatternSyntax = false,bool isPineScriptSyntax=false)
        {
            PackName = name;
            IsMainPack = ismain;
            IsDiyPack = isdiy;
            IsPythonPack = is_python;
            IsMyLanguageSyntax = isMyLanguage;
            IsFromIndexMarket = isfromindexamrket;
            this.IsStrategySyntax = isStrategySyntax;
            this.IsPatternSyntax = isPatternSyntax;
            this.IsPineScriptSyntax = isPineScriptSyntax;
        }

    }
}
