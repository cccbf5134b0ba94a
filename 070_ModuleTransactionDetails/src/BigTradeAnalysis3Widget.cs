/*
 * Hosts a single NewBigTradeAnlysis3 control as a module widget. The constructor hands the parent
 * module to that control, and CreateDefaultLayout shows the same instance as the layout content.
 * set_function passes a security and an amount straight through to it. The market and data-feed
 * overrides have empty bodies.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using BigTradeAnlysis3 = Module.TransactionDetails.NewBigTradeAnlysis3; // the super users' analysis: 070's NewBigTradeAnlysis3 holds its members

namespace Module.TransactionDetails
{
    public class BigTradeAnalysis3Widget : Widget, IOperationFunction
    {
        /// <summary>
        /// Created together with the widget and kept for its lifetime. State set through
        /// set_function is therefore held by the same control that the layout displays.
        /// </summary>
        BigTradeAnlysis3 big = new BigTradeAnlysis3();
        /// <summary>
        /// 构造函数，通过parent_module可以获取当前证券代码等信息
        /// </summary>
        /// <param name="parent_module"></param>
        public BigTradeAnalysis3Widget(ViewableModule parent_module)
            : base(parent_module)
        {
            big._ParentModule = parent_module;
        }

        /// <summary>
        /// 返回默认的界面
        /// </summary>
        /// <returns></returns>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();


            layout.Content = this.big;

            return layout;

           
        }

       

        /// <summary>
        /// 市场发生变化
        /// </summary>
        public override void MarketChanged(string market)
        {            
        }


        /// <summary>
        /// 开始请求数据
        /// </summary>
        public override void StartDataFeed()
        {           
        }

        /// <summary>
        /// 停止请求数据
        /// </summary>
        public override void StopDataFeed()
        {

        }

        /// <summary>
        /// Forwards both arguments unchanged. A call made before or after the layout is built
        /// reaches the same control instance.
        /// </summary>
        public void set_function(Security security, double money)
        {
            big.set_function(security, money);
        }

    }
}
