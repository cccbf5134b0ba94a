/*
 * Builds an overlay grid with a lock tip and an unlock icon for a trade view, and shows or hides
 * it from the lock status. The constructor creates the overlay through the element's
 * CreateVisualBrushGrid and applies IntradeState.Current.LockStatusArgs at once. Later status
 * changes must be passed to LockStatusChangedEvent. Clicking the icon asks IntradeProtocol to
 * switch to unlock mode and hands the reply to InnerTradeHelper.HandleTradeFailed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;

namespace Product.B2B
{
    /// <summary>
    /// 交易界面锁定显示遮罩层
    /// </summary>
    internal class TradeMask
    {
        public Grid MaskContent { get; }
        Label lockTip { get; }
        WeldalioIcon UnlockBtn { get; }
        /// <summary>
        /// Read only inside LockStatusChangedEvent, so a value set after construction takes effect
        /// at the next status change; the constructor's own call sees it as false.
        /// </summary>
        public bool NeedHideSensitive { get; set; }

        public TradeMask(FrameworkElement element)
        {
            lockTip = new Label()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(2, 0, 2, 0)
            };
            UnlockBtn = new WeldalioIcon("DrawingGroup.TradeUnLock")
            {
                Margin = new Thickness(2, 0, 2, 0)
            };
            var dpl = new DockPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                LastChildFill = true
            };
            dpl.AddChild(lockTip, Dock.Right);
            dpl.AddChild(UnlockBtn, Dock.Right);
            UnlockBtn.MouseDown += UnlockBtn_MouseDown;
            UnlockBtn.set_text_tooltip("Product.VeldaFen.Unlcok");
            MaskContent = element.CreateVisualBrushGrid(dpl);
            LockStatusChangedEvent(IntradeState.Current.LockStatusArgs);
        }

        private async void UnlockBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //点击解锁，弹出解锁窗口
            InnerTradeHelper.HandleTradeFailed(await IntradeProtocol.Current.ChangedTradeModeAsync(IntradeMode.MODE_UNLOCK));
        }

        public void LockStatusChangedEvent(VeldaFenLockStatusArgs args)
        {
            // The icon is hidden first and shown only in the locked case. The branch order sets
            // the priority: locked first, then a non-normal account, then hidden sensitive info
            // (only when NeedHideSensitive is set); otherwise the mask collapses. For example, a
            // locked non-normal account shows the locked tip.
            UnlockBtn.Visibility = Visibility.Collapsed;
            if (args.IsLock)
            {
                lockTip.set_ui_text("Product.VeldaFen.LockedTips");
                lockTip.set_text_tooltip("Product.VeldaFen.LockedTips");
                UnlockBtn.Visibility = Visibility.Visible;
                MaskContent.Visibility = Visibility.Visible;
            }
            else if (!args.IsNormalTradeAccount)
            {
                lockTip.set_ui_text("Product.VeldaFen.OnlyNormalAccount");
                lockTip.set_text_tooltip("Product.VeldaFen.OnlyNormalAccount");
                MaskContent.Visibility = Visibility.Visible;
            }
            else if (args.IsSensitiveHide && NeedHideSensitive)
            {
                lockTip.set_ui_text("Product.VeldaFen.InfoIsHidden");
                lockTip.set_text_tooltip("Product.VeldaFen.InfoIsHidden");
                MaskContent.Visibility = Visibility.Visible;
            }
            else
            {
                MaskContent.Visibility = Visibility.Collapsed;
            }
        }
    }
}
