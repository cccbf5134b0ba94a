/*
 * HoldStockModule creates a HoldStockWidget, which shows a security grid set up for held stocks. A
 * login button shares the grid cell with it. StartDataFeed fills the grid from HoldStock.Query(),
 * updates the button's visibility, and subscribes to holdings and login-state changes so both stay
 * current. StopDataFeed removes those subscriptions. The button is visible only while the trader
 * is not logged in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using Ellipse = System.Windows.Shapes.Ellipse;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Threading;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets.B2B
{
    class HoldStockModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.HoldStock;

        public override Widget CreateWidget()
        {
            return new HoldStockWidget(this);
        }
    }
    class HoldStockWidget : Widget
    {
        Widget SecurityGridWidget { get; }
        UIElement LoginBtn { get; }
        public HoldStockWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // The widget is cast to several setter interfaces with `as` and then used directly, so
            // a widget lacking one of them throws NullReferenceException here.
            SecurityGridWidget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (SecurityGridWidget as IBlockSettable).block = Blocks.HoldStock;
            (SecurityGridWidget as IBoardTypeSettable).SetBoardType(board_type.pelselectivestock);
            SecurityGridWidget.CastGroup = WidgetGroups.InLayout;
            SecurityGridWidget.Name = "持仓股";
            (SecurityGridWidget as IFunctionSettable).weldalio_func = weldalio_function.trade;
            (SecurityGridWidget as IBoardTypeSettable).SetDefaultFields(QuoteFields.zero, SortOrder.none);
            LoginBtn = MakeLoginButton();
            var _this_grid = new Grid();
            // Both elements go in row 0, column 0, so the button overlaps the grid rather than
            // taking its own space.
            _this_grid.AddElement(SecurityGridWidget, 0, 0);
            _this_grid.AddElement(LoginBtn, 0, 0);
            Child = _this_grid;
        }

        UIElement MakeLoginButton()
        {
            Button _loginBtn = new Button();
            _loginBtn.Width = 180.0;
            _loginBtn.Height = 35.0;
            _loginBtn.VerticalAlignment = VerticalAlignment.Center;
            // Starts collapsed. ShowLoginButton decides its real visibility when the feed starts
            // and on each login change.
            _loginBtn.Visibility = Visibility.Collapsed;
            _loginBtn.set_ui_text("HoldStock.ViewAfterLogin");
            _loginBtn.Click += LoginBtn_Click;
            return _loginBtn;
        }

        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            // Re-checks the login state at click time, so a click that arrives after login does
            // nothing.
            if (!trader_instance.instance.is_loging)
            {
                trade_commands.instance.call_xia_dan("", "", "");
            }
        }

        /// <summary>
        /// Replaces the grid's securities with a fresh query. The cast throws InvalidCastException
        /// if Query returns something that is not an ICollection&lt;Security&gt;.
        /// </summary>
        void HoldStock_HoldStockChanged(object sender, EventArgs args)
        {
            (SecurityGridWidget as ILocalSecuritiesSettable).local_securities = (System.Collections.Generic.ICollection<Security>)HoldStock.Query();
        }

        void ShowLoginButton()
        {
            var _visibility = Visibility.Collapsed;
            if (!trader_instance.instance.is_loging)
            {
                _visibility = Visibility.Visible;
            }
            LoginBtn.Visibility = _visibility;
        }


        /// <summary>
        /// The setter ignores its value, so this always reports true.
        /// </summary>
        public override bool isLogicSealMember { get { return true; } set { } }

        public override void MarketChanged(string market)
        {
            return;
        }

        public override void StartDataFeed()
        {
            ShowLoginButton();
            (SecurityGridWidget as ILocalSecuritiesSettable).local_securities = (System.Collections.Generic.ICollection<Security>)HoldStock.Query();
            // Removing before adding keeps exactly one subscription when StartDataFeed runs again
            // without StopDataFeed in between. The same applies to the login handler below.
            HoldStock.HoldStockChanged -= HoldStock_HoldStockChanged;
            HoldStock.HoldStockChanged += HoldStock_HoldStockChanged;
            trader_instance.IsLoginChanged -= ShowLoginButton;
            trader_instance.IsLoginChanged += ShowLoginButton;
        }

        public override void StopDataFeed()
        {
            HoldStock.HoldStockChanged -= HoldStock_HoldStockChanged;
            trader_instance.IsLoginChanged -= ShowLoginButton;
        }
    }
}
