/*
 * Wraps a BigTradeAnlysis3 control in a module widget. The constructor places the control inside a
 * UserControl as the widget's child and hands it the parent module, and set_function forwards a
 * security and a money amount to it. The data-feed and market-change hooks do nothing here, so
 * updates reach the control only through set_function. table_class groups four trade amounts, a
 * total and a list of detail records.
 */
using System.Collections.Generic;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Util;
using System.Windows.Controls;

using System.Windows.Media.Effects;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;
using StrategyStation.Algos.Plot;
using Weldalio.Api.Quotes;
using Newtonsoft.Json;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets
{
    public class table_class
    {
        public double Zhudong_Buy;

        public double Zhudong_Sell;

        public double BeiDong_Buy;

        public double BeiDong_sell;

        public double total;

        public List<big_trade_detail_class> list_Value;

        public table_class(double zb, double zs, double bb, double bs, double to, List<big_trade_detail_class> Value)
        {

            Zhudong_Buy = zb;

            Zhudong_Sell = zs;

            BeiDong_Buy = bb;

            BeiDong_sell = bs;

            total = to;

            list_Value = Value;

        }
    }
    public class BigTradeAnalysis3Widget : Widget, IOperationFunction
    {
        /// <summary>
        /// Created together with the widget, so the same instance is the one shown by
        /// CreateDefaultLayout and the one that receives set_function calls.
        /// </summary>
        BigTradeAnlysis3 big = new BigTradeAnlysis3();
        public BigTradeAnalysis3Widget(ViewableModule parent_module)
            : base(parent_module)
        {
            base.Child = CreateDefaultLayout();
            big._ParentModule = parent_module;
        }


        public UserControl CreateDefaultLayout()
        {
            UserControl CENTER = new UserControl();
            CENTER.Content = big;
            CENTER.SetDefaultFontConfig();
            return CENTER;
        }

        public override bool isLogicSealMember
        {
            get { return true; }
            // The setter ignores its value, so the property always reports true.
            set { }
        }

        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {


        }

        public override void StopDataFeed()
        {


        }
        public void set_function(Weldalio.Core.Security security,double money)
        {
            big.set_function(security, money);
        }
    }
}
