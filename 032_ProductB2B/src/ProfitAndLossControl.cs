/*
 * Shows two profit-and-loss figures, the holding total and today's amount, in a two-row grid
 * inside a widget. Each figure is bound to a ProfitAndLossModel, and converters turn it into text
 * and a foreground colour. The model's IsLogin, IsLock and IsSensitiveHide flags feed
 * multi-bindings that choose between each number and a "**" placeholder in the same cell, and they
 * also swap two eye icons. Listener events for account, lock and forced refresh update those
 * flags, then either stop the subscription or clear and request data again. StartDataFeed and
 * StopDataFeed start and stop the model's push subscriptions.
 */
using Weldalio.Api.Quotes;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Product.B2B
{
    public class ProfitAndLossControl : Weldalio.Sdk.ModuleModel.Widget, IVeldaFenStateListener
    {

        /// <summary>
        /// 主面板
        /// </summary>
        Grid MainGrid = new Grid() { Margin = new Thickness(2) };
        /// <summary>
        /// Every binding built in InitializeControls uses this instance as its Source. The field
        /// initializer runs before the constructor body, so the model exists by then. The private
        /// setter keeps outside code from swapping the model, which would leave the bindings
        /// attached to the old one.
        /// </summary>
        public ProfitAndLossModel Model { get; private set; } = new ProfitAndLossModel();
        /// <summary>
        /// The two value text blocks are kept as fields, unlike the labels and placeholders, and
        /// are assigned only in InitializeControls.
        /// </summary>
        TextBlock AllProfitAndLossNum;
        TextBlock TodayProfitAndLossNum;
        /// <summary>
        /// Passes null to the Widget base and builds the whole visual tree at once; no data is
        /// requested here, which waits for StartDataFeed or a listener event.
        /// </summary>
        public ProfitAndLossControl()
       :base(null)
        {
            InitializeUI();
        }

        public void LockStatusChangedEvent(VeldaFenLockStatusArgs arg)
        {
            // The flags are written before the stop or request below, so both run against the
            // updated login and lock state.
            Model.IsNormalTradeAccount = arg.IsNormalTradeAccount;
            Model.IsSensitiveHide = arg.IsSensitiveHide;
            Model.IsLock = arg.IsLock;
            // Locking stops the push subscriptions. Unlocking clears and requests again with
            // false, the non-forced form, while the refresh and account events pass true.
            if (arg.IsLock)
            {
                Model.StopSubscribe();
            }
            else
            {
                Model.ClearAndRequestNewData(false);
            }
        }

        public void StrongRefreshedEvent(VeldaFenForceRefreshArgs arg)
        {
            ClearAndStrongRequestNewData();
        }

        public void AccountChangedEvent(VeldaFenAccountChangedArgs arg)
        {
            // Login state and account are set first so the forced reload runs for the new account.
            Model.IsLogin = arg.IsLogin;
            Model.Account = arg.Account;
            ClearAndStrongRequestNewData();
        }

        #region 初始化布局
        /// <summary>
        /// 初始化窗体
        /// </summary>
        private void InitializeUI()
        {
            InitializeLayout();
            InitializeControls();
        }
        /// <summary>
        /// 布局界面
        /// </summary>
        private void InitializeLayout()
        {
            UserControl ucControl = new UserControl();
            // The grid is wrapped in a UserControl that becomes the widget's Child;
            // InitializeControls later places every element into MainGrid.
            this.Child = ucControl;
            ucControl.Content = MainGrid;
            // Two auto-height rows, one per figure. Two auto-width columns hold the label and the
            // eye icons, then three star columns share the remaining width and are spanned
            // together by each value.
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeControls()
        {
            #region 初始化持仓盈亏

            TextBlock tbAllProfitAndLoss = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(1) }; ;
            tbAllProfitAndLoss.set_ui_text("Product.VeldaFen.AllProfitAndLoss");


            AllProfitAndLossNum = new TextBlock() { Name = "AllProfitAndLoss", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(2) };

            // The text is AmountProfitAndLoss passed through DoubleToNumberX with parameter 2. A
            // second binding on the same property sets the foreground through NumberToRedGreen.
            AllProfitAndLossNum.SetBinding(TextBlock.TextProperty, new Binding(nameof(Model.AmountProfitAndLoss)) { Source = Model, Converter = new DoubleToNumberX(), ConverterParameter = 2, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // The number uses LoginUnLockUnSensitiveToVisible and the "**" placeholder in the same
            // cell uses LoginLockOrSensitiveToVisible. Both read the same three flags, so these
            // two converters alone decide which of the two shows.
            AllProfitAndLossNum.SetBinding(TextBlock.VisibilityProperty, GetLoginUnLockUnSensitiveToVisible());

            TextBlock tbAllProfitAndLossNum = new TextBlock()
            {
                Text = "**",
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(2)
            };
            tbAllProfitAndLossNum.SetBinding(TextBlock.VisibilityProperty, GetLoginUnLockUnSensitiveToVisibleBinding());
            AllProfitAndLossNum.SetBinding(TextBlock.ForegroundProperty, new Binding(nameof(Model.AmountProfitAndLoss)) { Source = Model, Converter = new NumberToRedGreen(), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });




            #endregion

            #region 当日盈亏
            TextBlock tbTodayProfitAndLoss = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(1) };
            tbTodayProfitAndLoss.set_ui_text("Product.VeldaFen.TodayProfitAndLoss");


            TodayProfitAndLossNum = new TextBlock() { Name = "TodayProfitAndLoss", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(2) };
            TodayProfitAndLossNum.SetBinding(TextBlock.TextProperty, new Binding(nameof(Model.TodayProfitAndLoss)) { Source = Model, Converter = new DoubleToNumberX(), ConverterParameter = 2, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            TodayProfitAndLossNum.SetBinding(TextBlock.VisibilityProperty, GetLoginUnLockUnSensitiveToVisible());
            TodayProfitAndLossNum.SetBinding(TextBlock.ForegroundProperty, new Binding(nameof(Model.TodayProfitAndLoss)) { Source = Model, Converter = new NumberToRedGreen(), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            TextBlock tbTodayProfitAndLossNum = new TextBlock()
            {
                Text = "**",
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(2)
            };
            tbTodayProfitAndLossNum.SetBinding(TextBlock.VisibilityProperty, GetLoginUnLockUnSensitiveToVisibleBinding());


            //敏感数据是否显示
            WeldalioIcon tbSensitiveToShow = new WeldalioIcon("DrawingGroup.TradeCanSee")
            {
                SizePattern = Weldalio.UI.Controls.IconSizePattern.X3,
                Margin = new Thickness(4, 0, 0, 0)
            };
            // Shown through FalseToVisible on IsSensitiveHide. Clicking sets the flag on the
            // shared LockStatusArgs and broadcasts the whole args object, rather than writing to
            // the model directly.
            tbSensitiveToShow.SetBinding(TextBlock.VisibilityProperty, new Binding(nameof(Model.IsSensitiveHide)) { Source = Model, Converter = new FalseToVisible(), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            tbSensitiveToShow.MouseDown += (s, e) =>
            {
                IntradeState.Current.LockStatusArgs.IsSensitiveHide = true;
                IntradeState.Current.CastMessage(IntradeState.Current.LockStatusArgs);
            };
            WeldalioIcon tbNoneSensitiveToShow = new WeldalioIcon("DrawingGroup.TradeCannotSee") { SizePattern = Weldalio.UI.Controls.IconSizePattern.X3, Margin = new Thickness(4, 0, 0, 0) };
            // The opposite icon, bound through TrueToVisible on the same flag. Its click clears
            // the flag and broadcasts the same way, and the two icons sit stacked in one cell.
            tbNoneSensitiveToShow.SetBinding(TextBlock.VisibilityProperty, new Binding(nameof(Model.IsSensitiveHide)) { Source = Model, Converter = new TrueToVisible(), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            tbNoneSensitiveToShow.MouseDown += (s, e) =>
            {
                IntradeState.Current.LockStatusArgs.IsSensitiveHide = false;
                IntradeState.Current.CastMessage(IntradeState.Current.LockStatusArgs);
            };

            #endregion

            //持仓盈亏第一行
            MainGrid.AddElement(tbAllProfitAndLoss, 0, 0, 1, 1);//"持仓盈亏"
            // Going by the five columns and two rows built in InitializeLayout, the arguments read
            // as column, row, column span, row span, so each value spans the three star columns.
            MainGrid.AddElement(AllProfitAndLossNum, 2, 0, 3, 1);//数字
            MainGrid.AddElement(tbAllProfitAndLossNum, 2, 0, 3, 1);//**

            MainGrid.AddElement(tbSensitiveToShow, 1, 0, 1, 1);
            MainGrid.AddElement(tbNoneSensitiveToShow, 1, 0, 1, 1);
            //当日盈亏第二行
            MainGrid.AddElement(tbTodayProfitAndLoss, 0, 1, 1, 1);//"当日盈亏"
            MainGrid.AddElement(TodayProfitAndLossNum, 2, 1, 3, 1);//数字
            MainGrid.AddElement(tbTodayProfitAndLossNum, 2, 1, 3, 1);//**
        }

        /// <summary>
        /// Each call builds a fresh MultiBinding because every element needs its own instance, with
        /// its converter set after the sources are added.
        /// </summary>
        private MultiBinding GetLoginUnLockUnSensitiveToVisibleBinding()
        {
            MultiBinding multiBinding = GetBindingSourceOfLoginLockSensitive();
            multiBinding.Converter = new LoginLockOrSensitiveToVisible();
            return multiBinding;
        }

        private MultiBinding GetLoginUnLockUnSensitiveToVisible()
        {
            MultiBinding multiBinding = GetBindingSourceOfLoginLockSensitive();
            multiBinding.Converter = new LoginUnLockUnSensitiveToVisible();
            return multiBinding;
        }

        /// <summary>
        /// The order of the three child bindings fixes the order of the values the converters
        /// receive: IsLogin, IsLock, IsSensitiveHide.
        /// </summary>
        private MultiBinding GetBindingSourceOfLoginLockSensitive()
        {
            MultiBinding multiBinding = new MultiBinding();
            var multiBinding1 = new Binding(nameof(Model.IsLogin)) { Source = Model };
            var multiBinding2 = new Binding(nameof(Model.IsLock)) { Source = Model };
            var multiBinding3 = new Binding(nameof(Model.IsSensitiveHide)) { Source = Model };
            multiBinding.Bindings.Add(multiBinding1);
            multiBinding.Bindings.Add(multiBinding2);
            multiBinding.Bindings.Add(multiBinding3);
            return multiBinding;
        }
        #endregion


        /// <summary>
        /// Always reports true and discards any assignment.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// Subscribes to pushes first, then requests held positions and subscribes with false, the
        /// same non-forced flag used by ClearAndRequestNewData.
        /// </summary>
        public override void StartDataFeed()
        {
            Model.Subscribe();
            Model.HodePositionRequestAndSubscribe(false);
        }


        public override void StopDataFeed()
        {
            Model.StopSubscribe();
        }
        /// <summary>
        /// Internal entry points for other code in the assembly; the two differ only in passing
        /// false or true to the model.
        /// </summary>
        internal void ClearAndRequestNewData()
        {
            Model.ClearAndRequestNewData(false);
        }
        internal void ClearAndStrongRequestNewData()
        {
            Model.ClearAndRequestNewData(true);
        }


    }
}
