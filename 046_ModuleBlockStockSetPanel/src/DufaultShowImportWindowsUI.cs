/*
 * A plain holder of four settable strings with no logic and no change notification.
 */
namespace Module.BlockStockSetPanel
{
    public class DufaultShowImportWindowsUI
    {
        //用于默认显示导入股票的窗口。
        public string choose { get; set; }
        public string productname { get; set; }
        public string username { get; set; }
        public string securitiescount { get; set; }
    }
}
