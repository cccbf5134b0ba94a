namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 鼠标悬浮在函数全名称时显示的相关说明model
    /// </summary>
    public class MouseHoverTooTipViewModel
    {
        /// <summary>
        /// 语言编辑器调用时语言编辑器函数名称
        /// </summary>
        public string FuncName { get; set; }
        /// <summary>
        /// funcdisplayname
        /// </summary>
        public string FuncDisplayName { get; set; }
        /// <summary>
        /// 简要说明
        /// </summary>
        public string ShortBrief { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Instruction { get; set; }
        /// <summary>
        /// 是否参数；true为参数 反之则函数
        /// </summary>
        public bool IsParam { get; set; } 
    }
}
