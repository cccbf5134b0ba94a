using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The level-2 ten-level queue (WidgetKeys.Level2OneByTen, which 076's Level2ChinaMarketStockSubPage
    /// asks while the special config Level2OneByTen is on): the sell side's levels 10 to 1 above the
    /// buy side's 1 to 10, each with its price and its first ten queued orders in lots, asked of the
    /// orders-by-levels query and refreshed by the global timer while the widget is loaded.
    /// </summary>
    public class Level2OneByTenWidget : Widget, ISecuritySettable, ITimerCallBackSettable
    {
        private const int LevelCount = 10;
        private const double RefreshSeconds = 3;
        private readonly StackPanel _sellRows = new StackPanel();
        private readonly StackPanel _buyRows = new StackPanel();
        private Security _security;

        public Level2OneByTenWidget(ViewableModule parent_module) : base(parent_module)
        {
            var panel = new StackPanel();
            panel.Children.Add(MakeHeader(EntrustType.Sell));
            panel.Children.Add(_sellRows);
            panel.Children.Add(MakeHeader(EntrustType.Buy));
            panel.Children.Add(_buyRows);
            Child = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Loaded += (sender, e) => StartDataFeed();
            Unloaded += (sender, e) => StopDataFeed();
        }

        public Security Security
        {
            get => _security;
            set
            {
                _security = value;
                Refresh();
            }
        }

        public override void StartDataFeed()
        {
            GlobalTimers.Instance.Registry(this, RefreshSeconds);
            GlobalTimers.Instance.ContinueTimer(this);
            Refresh();
        }

        public override void StopDataFeed() => GlobalTimers.Instance.PauseTimer(this);

        public void TimerElapedCallBack() => Refresh();

        private async void Refresh()
        {
            var security = _security;
            if (Security.IsNullOrBad(security))
                return;
            var sell = await RequestSide(security, EntrustType.Sell);
            var buy = await RequestSide(security, EntrustType.Buy);
            // A reply for a security that was replaced meanwhile is dropped.
            if (!Equals(security, _security))
                return;
            await Dispatcher.InvokeAsync(() =>
            {
                Fill(_sellRows, sell, EntrustType.Sell, true);
                Fill(_buyRows, buy, EntrustType.Buy, false);
            });
        }

        private static async Task<OneByTenData> RequestSide(Security security, EntrustType side)
        {
            var parameters = DataCenter.DataAccessor.ParameterFactory.Business.CreateOrdersLevelParameters(
                security, side.GetRequestType(), "1-" + LevelCount, LevelCount, false);
            parameters.OrderLevelsType = OrderLevelsType.OrderByLevel;
            var reply = await DataCenter.DataAccessor.QueryOrdersLevelAsync(parameters);
            if (reply == null || reply.IsBad || reply.Data == null)
                return null;
            return OneByTenData.FromReply(reply.Data, security.Market.Info.ShareCountPerUnit, LevelCount);
        }

        private static UIElement MakeHeader(EntrustType side)
        {
            var header = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };
            header.SetResourceReference(TextBlock.TextProperty, side.GetNameKey());
            return header.SetForegroundKey(side.GetForeColorKey());
        }

        private static void Fill(StackPanel rows, OneByTenData data, EntrustType side, bool deepest_first)
        {
            rows.Children.Clear();
            if (data == null)
                return;
            var levels = deepest_first ? data.orderlevels.AsEnumerable().Reverse() : data.orderlevels;
            foreach (var level in levels)
                rows.Children.Add(MakeRow(level, side));
        }

        private static UIElement MakeRow(OrderLevelData level, EntrustType side)
        {
            var row = new Grid { Margin = new Thickness(4, 0, 4, 0) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(64) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var number = new TextBlock { Text = level.orderlevel.ToString() }.SetForegroundKey(side.GetForeColorKey());
            var price = new TextBlock { Text = level.price.ToString("F2") }.SetForegroundKey(side.GetForeColorKey());
            var orders = new TextBlock { Text = string.Join(" ", level.ordersque), TextTrimming = TextTrimming.CharacterEllipsis };
            Grid.SetColumn(price, 1);
            Grid.SetColumn(orders, 2);
            row.Children.Add(number);
            row.Children.Add(price);
            row.Children.Add(orders);
            return row;
        }
    }
}
