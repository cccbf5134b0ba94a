using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// The cleared stocks' review panel: two days (from, 至, to) and the query button above the stocks that the
    /// signed-in trade account cleared between them; without a signed-in account it tells to sign in to the trading.
    /// </summary>
    internal class ClearanceStockReviewMTPlugin : MTPluginBase<ClearanceStockReviewMTOptions, ClearanceStockReviewMTGeneralSettings, ClearanceStockReviewMTSecureSettings>
    {
        private readonly DatePicker begin_picker = new DatePicker { SelectedDate = DateTime.Today.AddMonths(-1), Margin = new Thickness(2) };
        private readonly DatePicker end_picker = new DatePicker { SelectedDate = DateTime.Today, Margin = new Thickness(2) };
        private readonly DataGrid grid = new DataGrid { IsReadOnly = true, AutoGenerateColumns = true };
        private readonly TextBlock tip = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };

        public ClearanceStockReviewMTPlugin(PluginDirectorBase director, string pluginGuid) : base(director, pluginGuid)
        {
            var query = new WeldalioPrimaryButton { Content = director.Environment[ClearanceStockReviewMTEnvironment.Query], Margin = new Thickness(4, 2, 2, 2) };
            query.Click += async (s, e) => await QueryAsync();
            var bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(begin_picker);
            bar.Children.Add(new TextBlock { Text = director.Environment[ClearanceStockReviewMTEnvironment.Arrive], VerticalAlignment = VerticalAlignment.Center });
            bar.Children.Add(end_picker);
            bar.Children.Add(query);
            tip.Text = director.Environment[ClearanceStockReviewMTEnvironment.LoginTradeTip];
            var content = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            content.Children.Add(bar);
            content.Children.Add(new Grid { Children = { grid, tip } });
            MTPluginContent = content;
            ShowSignedIn(IntradeState.Current.AccountChangedArgs.IsLogin);
        }

        public override bool isLogicSealMember { get; set; } = true;

        public override void CastMessage(PluginMessageArgs args)
        {
            PluginsManagerCenter.CastToAllBusinesses(args);
        }

        /// <summary>Another account's rows are not shown: an account change clears the table.</summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is VeldaFenAccountChangedArgs account_args)
            {
                grid.ItemsSource = null;
                ShowSignedIn(account_args.IsLogin);
            }
        }

        private async System.Threading.Tasks.Task QueryAsync()
        {
            bool signed_in = IntradeState.Current.AccountChangedArgs.IsLogin;
            ShowSignedIn(signed_in);
            if (!signed_in || begin_picker.SelectedDate == null || end_picker.SelectedDate == null)
                return;
            var table = await ClearanceStockReview.QueryAsync(begin_picker.SelectedDate.Value, end_picker.SelectedDate.Value);
            grid.ItemsSource = table?.DefaultView;
        }

        private void ShowSignedIn(bool signed_in)
        {
            tip.Visibility = signed_in ? Visibility.Collapsed : Visibility.Visible;
            grid.Visibility = signed_in ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
