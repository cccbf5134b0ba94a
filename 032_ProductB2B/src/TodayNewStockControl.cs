/*
 * A WPF widget that shows how many new shares were allotted today for the current account, with a
 * button that opens the new-share window. Lock-status, forced-refresh and account-change events
 * copy state into TodayNewStockModel and ask it to re-request the count. The grid's size follows
 * the count through NotZeroToDoubleNaN, and its visibility is bound to IsLogin. Starting the data
 * feed subscribes the model and requests the count, and stopping it ends the subscription.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

using WeldalioDo = Product.B2B;

namespace Product.B2B
{
    /// <summary>
    /// 新股中签统计
    /// </summary>
    public class TodayNewStockControl : Widget, IVeldaFenStateListener
    {

        /// <summary>
        /// Binding source for every bound element below; it is created once and kept for the
        /// control's lifetime.
        /// </summary>
        public TodayNewStockModel Model { get; private set; } = new TodayNewStockModel();
        Grid MainGrid = new Grid { Margin = new System.Windows.Thickness(2.0) };

        public TodayNewStockControl() : base(null)
        {
            this.InitializeUI();
            this.ClearAndRequestNewData();
        }



        /// <summary>
        /// Previous lock event; null before the first one, which is how the first unlock is
        /// detected.
        /// </summary>
        WeldalioDo.VeldaFenLockStatusArgs lastLockStatusArgs;
        public void LockStatusChangedEvent(WeldalioDo.VeldaFenLockStatusArgs arg)
        {
            this.Model.IsNormalTradeAccount = arg.IsNormalTradeAccount;
            this.Model.IsSensitiveHide = arg.IsSensitiveHide;
            this.Model.IsLock = arg.IsLock;
            // Reloads only on a change into the unlocked state, or on a first event that is
            // already unlocked. For example, locked then unlocked reloads, but unlocked then
            // unlocked does not.
            if (lastLockStatusArgs == null || lastLockStatusArgs.IsLock)
            {
                if (!arg.IsLock)
                {
                    this.ClearAndRequestNewData();
                }
            }
            lastLockStatusArgs = arg;
        }

        /// <summary>
        /// 点击更新按钮
        /// </summary>
        /// <param name="arg"></param>
        public void StrongRefreshedEvent(WeldalioDo.VeldaFenForceRefreshArgs arg)
        {
            this.ClearAndRequestNewData();
        }

        /// <summary>
        /// 账号切换
        /// </summary>
        /// <param name="arg"></param>
        public void AccountChangedEvent(WeldalioDo.VeldaFenAccountChangedArgs arg)
        {
            this.Model.IsLogin = arg.IsLogin;
            this.Model.Account = arg.Account;
            // The login flag and account are set on the model before the request, because
            // RequestNewStockSumAsync checks the account first.
            this.ClearAndRequestNewData();
        }

        private void ClearAndRequestNewData()
        {
            // Not awaited; the model checks the account and login/lock state itself.
            this.Model.RequestNewStockSumAsync();
        }



        #region 界面

        private void InitializeUI()
        {
            this.InitializeLayout();
            this.InitializeControls();
            // Width and height both follow NewStockAmount through the same converter, and
            // visibility follows IsLogin through TrueToVisible.
            this.MainGrid.SetBinding(FrameworkElement.WidthProperty, new System.Windows.Data.Binding(nameof(Model.NewStockAmount)) { Source = this.Model, Converter = new NotZeroToDoubleNaN(), UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            this.MainGrid.SetBinding(FrameworkElement.HeightProperty, new System.Windows.Data.Binding(nameof(Model.NewStockAmount)) { Source = this.Model, Converter = new NotZeroToDoubleNaN(), UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            this.MainGrid.SetBinding(FrameworkElement.VisibilityProperty, new System.Windows.Data.Binding(nameof(Model.IsLogin)) { Source = this.Model, Converter = new TrueToVisible() });
        }

        private void InitializeLayout()
        {
            var uc = new UserControl();
            // The grid is hosted inside a UserControl that becomes the widget's child.
            this.Child = uc;
            uc.Content = this.MainGrid;
            // One auto-height row, with an auto-width column and a star column that takes the
            // remaining width.
            this.MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            this.MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }

        private void InitializeControls()
        {
            var amountText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, Padding = new System.Windows.Thickness(1) };
            amountText.set_ui_text("Product.VeldaFen.NewStockTipLeft");

            var amountValue = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, Margin = new System.Windows.Thickness(2.0) };
            // Shows the raw NewStockAmount between the two localized texts.
            amountValue.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Model.NewStockAmount)) { Source = this.Model, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });

            var currentProportionText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, Padding = new System.Windows.Thickness(1) };
            currentProportionText.set_ui_text("Product.VeldaFen.NewStockTipRight");

            var amountTextCombine = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            amountTextCombine.Children.Add(amountText);
            amountTextCombine.Children.Add(amountValue);
            amountTextCombine.Children.Add(currentProportionText);

            var amountValueButton = new WeldalioPrimaryButton { IsDefault = false, Padding = new Thickness(1), HorizontalAlignment = HorizontalAlignment.Right };
            amountValueButton.ContentKey = "Product.VeldaFen.NewStockBuy";

            amountValueButton.Click += async (s, e) =>
            {
                // The result of opening the new-share window is passed to
                // InnerTradeHelper.HandleTradeFailed.
                InnerTradeHelper.HandleTradeFailed(await this.Model.Trade.RequestNewEpisodesWindowAsync(this.Model.Account));
            };

            this.MainGrid.AddElement(amountTextCombine, 0, 0);
            this.MainGrid.AddElement(amountValueButton, 1, 0);
        }

        #endregion


        /// <summary>
        /// Always reports true; assigned values are ignored.
        /// </summary>
        public override bool isLogicSealMember { get { return true; } set { } }
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // Subscribes first, then requests once so the count appears without waiting for a
            // push.
            this.Model.Subscribe();
            this.Model.RequestNewStockSumAsync();
        }

        public override void StopDataFeed()
        {
            this.Model.StopSubscribe();
        }
    }
}
