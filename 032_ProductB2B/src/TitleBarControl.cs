/*
 * Builds the title strip of the embedded trading panel. A stretched first column holds a
 * BlockThirdBar with the account text over it, and three auto-width columns hold the refresh,
 * lock/unlock and close buttons. Most button and text state is bound to IntradeState.Current
 * (Account, IsNormalTradeAccount, IsLock, IsLogin), so it follows trade state without code here.
 * Clicks change the trade mode through the model's Trade object or raise
 * IntradeProtocol.StrongRefreshed. TitleBarModel listens to IntradeProtocol.ModeChanged and turns
 * mode pushes into lock events or switcher changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.B2B
{
  public delegate void LockChangedEventHandler(object Sender, LockChangedEventArgs Event);

  public class TitleBarControl : Border
  {
    public TitleBarModel Model { get; private set; } = new TitleBarModel();

    Grid MainGrid = new Grid();

    private const int Length_8 = 8;

    public TitleBarControl()
    {
      // Layout runs first so the row and columns exist before the title and buttons are placed in
      // them.
      InitializeLayout();
      InitializeTitle();
      InitializeButtons();
    }

    private void InitializeTitle()
    {
      BlockThirdBar bar = new BlockThirdBar();

      TextBlock AccountBlock = new TextBlock()
      {
        Margin = new Thickness(Length_8, 0, 0, 0)
      };
      Binding TitleAccoubtBinding = new Binding("Account");
      TitleAccoubtBinding.Source = IntradeState.Current;
      TitleAccoubtBinding.Converter = new AccountToTitle();
      TitleAccoubtBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
      AccountBlock.SetBinding(TextBlock.TextProperty, TitleAccoubtBinding);

      // The bar goes in the first cell with a fourth argument of 4, the column count; the account
      // text is placed over it in the same cell.
      MainGrid.AddElement(bar, 0, 0, 4);
      MainGrid.AddElement(AccountBlock, 0, 0);
    }

    private void InitializeLayout()
    {
      Child = MainGrid;

      RowDefinition Normal = new RowDefinition()
      {
        Height = GridLength.Auto
      };
      MainGrid.RowDefinitions.Add(Normal);

      ColumnDefinition Strech = new ColumnDefinition()
      {
        Width = new GridLength(1, GridUnitType.Star)
      };
      ColumnDefinition Normal1 = new ColumnDefinition()
      {
        Width = GridLength.Auto
      };
      ColumnDefinition Normal2 = new ColumnDefinition()
      {
        Width = GridLength.Auto
      };
      ColumnDefinition Normal3 = new ColumnDefinition()
      {
        Width = GridLength.Auto
      };
      MainGrid.ColumnDefinitions.Add(Strech);
      MainGrid.ColumnDefinitions.Add(Normal1);
      MainGrid.ColumnDefinitions.Add(Normal2);
      MainGrid.ColumnDefinitions.Add(Normal3);
    }

    private void InitializeButtons()
    {
      IconSizePattern pattern = IconSizePattern.NORMAL_7;
      WeldalioIcon refreshBtn = new WeldalioIcon("image.refresh")
      {
        SizePattern = pattern,
        Margin = new Thickness(2f, 0, 2f, 0),
        ToolTip = "刷新"
      };
      Binding enable = new Binding("IsNormalTradeAccount");
      enable.Source = IntradeState.Current;
      enable.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
      refreshBtn.SetBinding(UIElement.IsEnabledProperty, enable);
      // The button is disabled at once. If no account is logged in, the account is cleared before
      // the strong refresh is raised. After 2 seconds the binding is set again, because assigning
      // IsEnabled directly replaced the IsNormalTradeAccount binding with a local value.
      refreshBtn.MouseDown += async (s, e) =>
      {
        refreshBtn.IsEnabled = false;
        if (!IntradeAccountManager.Instanse.HasAnyLoggedIn())
        {
          IntradeState.Current.Account = null;
        }
        IntradeProtocol.StrongRefreshed?.Invoke(this, new StrongRefreshedEventArgs(true));
        await Task.Delay(TimeSpan.FromSeconds(2));
        refreshBtn.SetBinding(UIElement.IsEnabledProperty, enable);
      };

      // Locked and unLocked share column 2 and use opposite converters on the same IsLock value,
      // so they can swap places in one cell.
      WeldalioIcon Locked = new WeldalioIcon("DrawingGroup.TradeLock")
      {
        Margin = new Thickness(2f, 0, 2f, 0),
        ToolTip = "锁定"
      };
      Binding showBlockBinding = new Binding("IsLock");
      showBlockBinding.Source = IntradeState.Current;
      showBlockBinding.Mode = BindingMode.TwoWay;
      showBlockBinding.Converter = new FalseToVisible();
      showBlockBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
      Locked.SetBinding(UIElement.VisibilityProperty, showBlockBinding);
      Binding LoginEnable = new Binding("IsLogin");
      LoginEnable.Source = IntradeState.Current;
      LoginEnable.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
      Locked.SetBinding(UIElement.IsEnabledProperty, LoginEnable);
      Locked.MouseDown += async (s, e) =>
      {
        // LockStateChanged(true) is raised locally before lock mode is requested; the request's
        // result goes to HandleTradeFailed.
        Model.LockStateChanged?.Invoke(this, new LockChangedEventArgs(true));
        InnerTradeHelper.HandleTradeFailed(await Model.Trade.ChangedTradeModeAsync(IntradeMode.MODE_LOCK));
      };

      WeldalioIcon unLocked = new WeldalioIcon("DrawingGroup.TradeUnLock")
      {
        Margin = new Thickness(2f, 0, 2f, 0),
        ToolTip = "解锁"
      };
      Binding isShowBinding = new Binding("IsLock");
      isShowBinding.Source = IntradeState.Current;
      isShowBinding.Mode = BindingMode.TwoWay;
      isShowBinding.Converter = new TrueToVisible();
      isShowBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
      unLocked.SetBinding(UIElement.VisibilityProperty, isShowBinding);
      unLocked.MouseDown += async (s, e) =>
      {
        // No local event is raised here; LockStateChanged(false) comes only from an "unlock" mode
        // push in TitleBarModel.
        InnerTradeHelper.HandleTradeFailed(await Model.Trade.ChangedTradeModeAsync(IntradeMode.MODE_UNLOCK));
      };

      Path closeImg = new Path();
      closeImg.SetResourceReference(Path.FillProperty, BrushKeys.C2);
      closeImg.SetResourceReference(Path.DataProperty, "DrawingGroup.Window.Close");
      // Hovering switches the fill brush from C2 to C4, and leaving restores C2.
      closeImg.MouseEnter += (s, e) =>
      {
        closeImg.SetResourceReference(Path.FillProperty, BrushKeys.C4);
      };
      closeImg.MouseLeave += (s, e) =>
      {
        closeImg.SetResourceReference(Path.FillProperty, BrushKeys.C2);
      };

      Label closeBtn = new Label
      {
        Padding = new Thickness(1.0),
        ToolTip = "关闭内嵌交易",
        Margin = new Thickness(2f, 2, 2, 0),
        MaxWidth = 50,
        HorizontalAlignment = HorizontalAlignment.Right,
        Content = closeImg
      };
      closeBtn.MouseDown += async (s, e) =>
      {
        // The switcher is turned off and close mode is requested without awaiting the result.
        // OnEntryNeedTips then fires half a second later.
        VeldaFenManager.Switcher.IsSwitchOn = false;
        Model.Trade.ChangedTradeModeAsync(IntradeMode.MODE_CLOSE);
        await Task.Delay(TimeSpan.FromSeconds(0.5));
        VeldaFenManager.OnEntryNeedTips?.Invoke();
      };
      // Column indexes follow InitializeLayout: 1 is refresh, 2 is lock/unlock and 3 is close.
      MainGrid.AddElement(refreshBtn, 1, 0);
      MainGrid.AddElement(Locked, 2, 0);
      MainGrid.AddElement(unLocked, 2, 0);
      MainGrid.AddElement(closeBtn, 3, 0);
    }
  }

  public class TitleBarModel : SubscribableTradeModel
  {
    public LockChangedEventHandler LockStateChanged;
    public TitleBarModel() : base()
    {
      BindTradeEvent();
    }
    private void BindTradeEvent()
    {
      // The handler is attached to the static ModeChanged event, so each TitleBarModel instance
      // adds one more handler. Pushes with no data, and modes other than the four below, change
      // nothing.
      IntradeProtocol.ModeChanged += (IntradeDataPushJob s, IntradeResponse e) =>
      {
        TradeModeItem item = new TradeModeItem(e);
        if (item.Data == null)
        {
          return;
        }
        string mode = item.Data.Mode;
        switch (mode)
        {
          case "unlock":
            LockStateChanged?.Invoke(this, new LockChangedEventArgs(false));
            break;
          case "lock":
            LockStateChanged?.Invoke(this, new LockChangedEventArgs(true));
            break;
          case "start":
            // "start" and "close" pushes drive the same switcher that the close button turns off
            // directly.
            VeldaFenManager.Switcher.IsSwitchOn = true;
            break;
          case "close":
            VeldaFenManager.Switcher.IsSwitchOn = false;
            break;
        }
      };
    }
  }
}
