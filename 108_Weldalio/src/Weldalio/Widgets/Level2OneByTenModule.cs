using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 盘口PM级买卖十档-中间件模型
    /// </summary>
    public class Level2OneByTenModule : ViewableModule
    {
        /// <summary>
        /// Each module returns one key from WidgetKeys; this key ties the module to its level-2
        /// ten-level panel.
        /// </summary>
        public override string WidgetKey => Weldalio.Sdk.ModuleModel.WidgetKeys.Level2OneByTen;

        /// <summary>
        /// Every call builds a new widget bound to this module instance.
        /// </summary>
        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget() => new Level2OneByTenWidget(this);
    }

    public class OneByTenData
    {
        public string market { get; set; }
        public string code { get; set; }  
        /// <summary>
        /// Buy or sell side, carried as an integer code.
        /// </summary>
        public int orderside { get; set; }
        public List<OrderLevelData> orderlevels { get; set; }
    }
    public class OrderLevelData
    {
        public int orderlevel { get; set; }
        public double price { get; set; }
        /// <summary>
        /// Queued order sizes at this price level, one entry per order.
        /// </summary>
        public List<int> ordersque { get; set; }

    }
}
