namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    using System.Collections.Generic;

    /// <summary>
    /// 从 net 端获取code 码数据结构
    /// </summary>
    public class CodeJson
    {
        /// <summary>
        /// 返回的信息
        /// </summary>
        public string err_msg { get; set; } = string.Empty;

        /// <summary>
        /// 错误码
        /// </summary>
        public int err_code { get; set; } = -1;

        /// <summary>
        /// 股票代码数据；沪市：0+6位代码；深市：1+6位代码 ;
        /// </summary>
        public List<string> data { get; set; } = new List<string>();
    }
}
