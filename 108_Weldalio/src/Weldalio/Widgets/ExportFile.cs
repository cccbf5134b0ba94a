/*
 * Pairs an export file type with a display label and a filter string.
 */
using Weldalio.Widgets.Charting.IndexManager;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 导出文件类型
    /// </summary>
    internal class ExportFile
    {
        public FileType ExportType { get; set; }

        public string DisplayText { get; set; }

        public string FilterText { get; set; }
    }
}
