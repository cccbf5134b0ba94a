using Weldalio.Core;
using System;
using System.Collections.Generic;
using Weldalio.EventAggragetor;
using Weldalio.MarketData;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 上一商品的数据参数对象；用于新建pack后生成lastSecurities实例
    /// </summary>
    public class LastSecuritiesArgs : EventArgs
    {
        /// <summary>
        /// All fields are public and start unset, so a subscriber sees null for any field the
        /// raiser leaves empty.
        /// </summary>
        public Block block_id;//新建pack所属的block
        public ICollection<Security> lastSecurities;//上一codeBar数据源，用于初始化KXB实例
        public Security CurrentSecurity;//当前商品

        // The same fields under the names the paint grid's multi-stock menu gives them.
        public Block Block { get => block_id; set => block_id = value; }

        public ICollection<Security> LastSecurities { get => lastSecurities; set => lastSecurities = value; }

        /// <summary>The grid's sort when the list was sent (the menu hands its list in the grid's order).</summary>
        public SortOrder SortOrder;

        public Field SortFiled;
    }

    /// <summary>
    /// 多股界面，行和列的数量改变时触发的参数类
    /// </summary>
    public class MutiStockCountChangeArgs : EventArgs
    {
        /// <summary>
        /// 改变后的行
        /// </summary>
        public int row;
        /// <summary>
        /// 改变后的列数
        /// </summary>
        public int col;
    }

    /// <summary>
    /// 多股界面，周期改变时触发的参数类
    /// </summary>
    public class MutiStockPeriodChangeArgs : EventArgs
    {
        /// <summary>
        /// 周期改变触发的周期
        /// </summary>
        public Period period = Periods.trend;
        /// <summary>
        /// 周期改变时当前显示视窗的名称
        /// </summary>
        public string cur_show_pack_name = "";
    }
}
