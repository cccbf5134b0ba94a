/*
 * A static, settable Current property holds one shared instance that groups a detail sub-widget
 * with its window. It starts as a new, empty instance.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Plugins
{
    public class BidAskBoardManager
    {
        public static BidAskSubWidgetInstance Current { get; set; } = new();
    }

    public class BidAskSubWidgetInstance
    {
        /// <summary>
        /// 委托详情 子组件
        /// </summary>
        public Widget WeiTuoDetailWidget { get; set; }

        /// <summary>
        /// 委托详情 子窗口
        /// </summary>
        public UI.Controls.WeldalioWindow WeiTuoDetailWindow { get; set; }
    }
}
