/*
 * Code-behind for a list of the user's stock-picking strategies, bound to the shared
 * SmartStockPickVM instance. It renames an item through a popup that checks name length, duplicate
 * names and content security, and it reorders items by dragging them with the mouse. It also
 * checks the block limit before a new strategy, wraps long tooltips, and reports the visible
 * scroll range to the view model. The drag handlers share _yPos and _sourcePerson: a non-null
 * _sourcePerson marks a drag in progress. Releasing the button ends the drag and pushes the new
 * order to the block manager.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BratenorKeyInput = Weldalio.Context.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Context.BratenorMouseInput;
using BratenorUserInput = Weldalio.Context.BratenorUserInput;
using NotifyType = Weldalio.Sdk.NotifyType;

namespace Weldalio.Widgets
{
    /// <summary>
    /// SmartStockMyStrategy.xaml  的交互逻辑
    /// </summary>
    public partial class SmartStockMyStrategy : UserControl
    {
        /// <summary>
        /// Vertical anchor of the current press; zero acts as "not yet recorded", so a press at
        /// exactly y = 0 is re-recorded on the next move.
        /// </summary>
        private double _yPos = 0;
        private double _xPos = 0;
        /// <summary>
        /// Tag where the drag started; set when the drop popup opens and cleared when the drop
        /// completes.
        /// </summary>
        private WeldalioTag _sourcePerson;
        /// <summary>
        /// Item being renamed; the duplicate-name check leaves it out so its own current name does
        /// not count as a clash.
        /// </summary>
        private SmartStockStrategyItemModel _editStrategyItem;

        /// <summary>
        /// Read from the helper on every access rather than cached.
        /// </summary>
        public static IWeldalioContext context
        {
            get => WeldalioContextHelper.WeldalioContext;
        }

        /// <summary>
        /// Unlike weldalioBratenor, this does not guard against a null context.
        /// </summary>
        public static IMiscHelper miscHelper => context.GetInterface<IMiscHelper>();
        public static IWeldalioBratenor weldalioBratenor => context?.GetInterface<IWeldalioBratenor>();

        public SmartStockMyStrategy()
        {
            InitializeComponent();
            // Every instance binds to the same view model, which the handlers below cast back from
            // DataContext.
            this.DataContext = SmartStockPickVM.CurIntance;
        }

        /// <summary>
        /// Unwrapped tooltip text, saved on opening so that closing can restore it and the next
        /// opening wraps the original text again.
        /// </summary>
        private string _toolTip;
        private const int MAXCHARNUMOFLINE = 30;
        /// <summary>
        /// Splits the tooltip into lines of at most 30 characters. For example, 65 characters
        /// become lines of 30, 30 and 5.
        /// </summary>
        private void WencaiTbk_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            _toolTip = (sender as TextBlock).ToolTip.ToString();
            string showInfo = string.Empty;
            for (int n = 0; n < _toolTip.Length; n += MAXCHARNUMOFLINE)
            {
                if (showInfo.Length > 0)
                {
                    showInfo += "\n" + _toolTip.Substring(n, System.Math.Min(MAXCHARNUMOFLINE, _toolTip.Length - n));
                }
                else
                {
                    showInfo += _toolTip.Substring(n, System.Math.Min(MAXCHARNUMOFLINE, _toolTip.Length - n));
                }
            }
            (sender as TextBlock).ToolTip = showInfo;
        }

        private void WencaiTbk_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            (sender as TextBlock).ToolTip = _toolTip;
        }

        /// <summary>
        /// Sets both logical and keyboard focus so the user can type into the rename box as soon as
        /// the popup appears.
        /// </summary>
        private void EditPopup_Opened(object sender, EventArgs e)
        {
            this.Popup_Tbx.Focus();
            Keyboard.Focus(this.Popup_Tbx);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.EditPopup.IsOpen = false;
        }

        /// <summary>
        /// Opens the tip at once and returns it so callers can adjust it afterwards, as the rename
        /// check does with Topmost.
        /// </summary>
        public static MildTip ShowDefaultTip(FrameworkElement targetUI, Weldalio.UI.Controls.DirectionType direction, TipIconType tipIconType, string textKey, (double x, double y)? offset = null, BubbleCloseType closeType = BubbleCloseType.TimeOut)
        {
            var tip = new MildTip(targetUI)
            {
                DirectionType = direction,
                TextKey = textKey,
                TipTypeKey = tipIconType,
                CloseType = closeType,
                Offset = GetOffset(offset),
            };

            tip.OpenTip();
            return tip;
        }

        private static (double x, double y) GetOffset((double x, double y)? offset)
        {
            return offset ?? (0d, 0d);
        }

        /// <summary>
        /// Acts only for names of 1 to 20 characters. A name the security check rejects leaves the
        /// popup open and shows a warning: beside the text box if it is visible, otherwise on the
        /// main window.
        /// </summary>
        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (1 <= Popup_Tbx.Text.Length && Popup_Tbx.Text.Length <= 20)
            {
                var checkResult = await context?.GetInterface<IContentSecurityChecker>()
                    ?.CheckTextAsync(SecurityAppId.WencaiHelper, Popup_Tbx.Text);

                if (checkResult != SecurityCheckResult.NoPoblem)
                {
                    if (Popup_Tbx.IsVisible)
                    {
                        ShowDefaultTip(Popup_Tbx, Weldalio.UI.Controls.DirectionType.Right, TipIconType.Warning,
                            checkResult == SecurityCheckResult.HasSensitiveWord ? "Danmaku.NoCompliance" : "ContentSecurity.ErrorTip", (0d, 4d),
                            BubbleCloseType.TimeOut | BubbleCloseType.Always).Topmost = true;
                    }
                    else
                    {
                        ShowDefaultTip(Application.Current.MainWindow, Weldalio.UI.Controls.DirectionType.Left, TipIconType.Warning,
                            checkResult == SecurityCheckResult.HasSensitiveWord ? "Danmaku.NoCompliance" : "ContentSecurity.ErrorTip", (0d, 70d));
                    }

                    return;
                }

                EditPopup.IsOpen = false;
                // Tag holds the strategy item stored by BtnEdit_Click.
                SmartStockPickVM.CurIntance.ChangeStrategyName(Popup_Tbx.Tag);
            }
        }

        /// <summary>
        /// Reports the rename action, opens the popup under the clicked button and fills the text
        /// box with that item's current name.
        /// </summary>
        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            weldalioBratenor.SendActionNew(25023,
                new BratenorKeyInput
                {
                    Ctrl_press = false,
                    Shift_press = false,
                    Alt_press = false,
                    Key_value = Key.None,
                },
                new BratenorMouseInput
                {
                    Left_value = BratenorUserInput.Invalid,
                    Roll_value = BratenorUserInput.NoTriggered,
                    Right_value = BratenorUserInput.NoTriggered,
                },
            "选股", "智能选股", "我的策略", "重命名");
            if (sender is Button E_Btn)
            {
                EditPopup.PlacementTarget = E_Btn;
                EditPopup.IsOpen = true;
                if (E_Btn.Tag is SmartStockStrategyItemModel editStrategyItem)
                {
                    _editStrategyItem = editStrategyItem;
                    // If Tag is not a strategy item, the text box keeps whatever text it held
                    // before.
                    Popup_Tbx.Text = editStrategyItem.BlockName;
                }
                Popup_Tbx.Tag = E_Btn.Tag;
                // Places the caret at the end of the existing name.
                Popup_Tbx.SelectionStart = Popup_Tbx.Text.Length;
                Popup_Tbx.SelectionLength = Popup_Tbx.Text.Length;
                // The arrow shape is built from the grid's current rendered size.
                Popup_path.Data = PopopHelper.GetPathGeometry(Popup_grid.ActualWidth, Popup_grid.ActualHeight, 5, 7, 0.86, Weldalio.Sdk.Direction.top);
                EditPopup.Focus();
                // Stops the click from bubbling to the enclosing item.
                e.Handled = true;
            }
        }

        private void UC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Leaves 100 units of the control's height for content outside the list.
            ItemsCollection.MaxHeight = UC.ActualHeight - 100;
        }

        /// <summary>
        /// Reports the action, then shows a modal tip instead of proceeding when the non-system
        /// block count is at least MaxCount - 8 (92 if MaxCount is 100) or GetNewBlock returns a
        /// block whose IsBad is set.
        /// </summary>
        public void Newbtn_Click(object sender, RoutedEventArgs e)
        {
            weldalioBratenor?.SendActionNew(25025,
                new BratenorKeyInput
                {
                    Ctrl_press = false,
                    Shift_press = false,
                    Alt_press = false,
                    Key_value = Key.None,
                },
                new BratenorMouseInput
                {
                    Left_value = BratenorUserInput.Invalid,
                    Roll_value = BratenorUserInput.NoTriggered,
                    Right_value = BratenorUserInput.NoTriggered,
                },
            "选股", "智能选股", "我的策略", "新建策略");
            var blockManager = miscHelper?.SelfBlockManager;
            if (blockManager is not null)
            {
                blockManager.GetUnSystemBlockCount();
                if (blockManager.GetUnSystemBlockCount() >= blockManager.MaxCount - 8 || blockManager.GetNewBlock().IsBad)
                {
                    var notifyBox = new NotifyBox
                    {
                        Mode = NotifyType.BaseTips,
                    };

                    notifyBox.SetMessageContentKey("BlockStrategyHelperBarWidget.TipReachMax");
                    notifyBox.LeftButton.SetContentKey("Common.GotIt");
                    notifyBox.RightButton.Visibility = Visibility.Collapsed;

                    var icon = new WeldalioIcon("DrawingGroup.About")
                    {
                        SizePattern = IconSizePattern.Small,
                    };

                    notifyBox.ImageLabel.Content = icon;
                    notifyBox.MakeNotifyWindow(notifyBox, "Common.Tip", 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this)).ShowDialog();
                }
            }
        }

        /// <summary>
        /// Enables OK only when no other strategy has exactly the same name (a case-sensitive
        /// comparison) and the text is 1 to 20 characters. If no item is under edit, or the list
        /// holds only that item, the filtered list is empty and the button state is left unchanged.
        /// </summary>
        private void Popup_Tbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            var strategyList = (base.DataContext as SmartStockPickVM).SmartStockStrategyList.Where(p => _editStrategyItem != null && !_editStrategyItem.Equals(p));
            if (strategyList.Any())
            {
                var repeatedNum = strategyList.Where(p => string.Equals(p.BlockName, Popup_Tbx.Text)).ToList().Count;
                bool flag = repeatedNum > 0 || Popup_Tbx.Text.Length > 20 || Popup_Tbx.Text.Length == 0;
                OkButton.IsEnabled = !flag;
            }
        }

        /// <summary>
        /// Only reports the delete action and marks the click handled; this handler removes nothing
        /// itself.
        /// </summary>
        private void DelLbl_Click(object sender, RoutedEventArgs e)
        {
            weldalioBratenor.SendActionNew(25022,
                new BratenorKeyInput
                {
                    Ctrl_press = false,
                    Shift_press = false,
                    Alt_press = false,
                    Key_value = Key.None,
                },
                new BratenorMouseInput
                {
                    Left_value = BratenorUserInput.Invalid,
                    Roll_value = BratenorUserInput.NoTriggered,
                    Right_value = BratenorUserInput.NoTriggered,
                },
            "选股", "智能选股", "我的策略", "删除策略");
            e.Handled = true;
        }

        /// <summary>
        /// While the left button is held: the first move records the anchor, and nothing happens
        /// until the pointer has moved more than 20 units vertically. The first qualifying move
        /// opens the drop popup with a copy of the hovered item. Later moves make the popup follow
        /// the pointer and move the dragged item into the hovered item's slot.
        /// </summary>
        private void UC_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point p11 = e.GetPosition(this.UC);
                if (_yPos == 0)
                {
                    _yPos = p11.Y;
                    return;
                }
                _xPos = p11.X;
                if (Math.Abs(_yPos - p11.Y) <= 20) return;
                // The hit test walks up to the nearest WeldalioTag, which carries the strategy
                // item as its DataContext.
                var result = VisualTreeHelper.HitTest(this.ItemsCollection, p11);
                if (result == null) return;
                var person = result.VisualHit.get_nearest_parent_with_type<WeldalioTag>();
                if (person == null) return;
                var item = person.DataContext as SmartStockStrategyItemModel;
                if (item == null) return;

                if (!DropPopup.IsOpen)
                {
                    // DropStrategyItem is the copy the drop popup displays while dragging.
                    SmartStockPickVM.CurIntance.DropStrategyItem.BlockName = item.BlockName;
                    SmartStockPickVM.CurIntance.DropStrategyItem.WencaiQuestions = item.WencaiQuestions;
                    _sourcePerson = person;

                    DropPopup.IsOpen = true;
                    Mouse.OverrideCursor = CursorManager.Cursors.Hand;
                }
                else
                {
                    // Keeps the popup vertically beside the pointer, centred on the item height.
                    DropPopup.VerticalOffset = p11.Y + person.ActualHeight / 2;
                    DropPopup.HorizontalOffset = 8;

                    p11.X = _xPos;
                    person?.CaptureMouse();
                    if (_sourcePerson == null) return;

                    var resultPerson = result.VisualHit.get_nearest_parent_with_type<WeldalioTag>();
                    if (resultPerson == null)
                    {
                        return;
                    }

                    var sourceChildItem = _sourcePerson.DataContext as SmartStockStrategyItemModel;
                    if (sourceChildItem == null)
                    {
                        return;
                    }

                    // 当前项和拖动项相同则返回
                    if (sourceChildItem.Equals(resultPerson.DataContext as SmartStockStrategyItemModel))
                    {
                        return;
                    }

                    // For example, a source at index 4 hovered over index 1 gives Move(4, 1): the
                    // source moves to index 1 and items 1 to 3 shift down.
                    var targetIndex = SmartStockPickVM.CurIntance.SmartStockStrategyList.IndexOf(resultPerson.DataContext as SmartStockStrategyItemModel);
                    //移动项
                    int newIndex = SmartStockPickVM.CurIntance.SmartStockStrategyList.IndexOf(sourceChildItem);
                    SmartStockPickVM.CurIntance.SmartStockStrategyList.Move(newIndex, targetIndex);
                    // The dragged item stays hidden in the list while the popup represents it; the
                    // mouse-up handler makes it visible again.
                    sourceChildItem.ItemVisibility = Visibility.Hidden;
                }
            }
            else
            {
                // Button released: undo the drag visuals and, if a drag was in progress, finish it
                // through the mouse-up handler.
                if (DropPopup.IsOpen)
                {
                    DropPopup.IsOpen = false;
                }
                _yPos = 0;
                Mouse.OverrideCursor = null;
                this.Cursor = Cursors.Arrow;
                if (_sourcePerson != null)
                {
                    _sourcePerson?.ReleaseMouseCapture();
                    UC_PreviewMouseUp(null, null);
                }
            }
        }

        /// <summary>
        /// 按照顺序对所有我的策略进行排序并update
        /// </summary>
        private static void SortBlockAndUpdateAsync()
        {
            // Passes the manager's block list with the on-screen order of strategy ids appended to
            // SortBlockList, then asks the manager to update.
            var cliteSortIds = SmartStockPickVM.CurIntance.SmartStockStrategyList.Select(x => x.BlockId).ToList();
            var blockIdList = miscHelper.SelfBlockManager.GetBlockList();
            blockIdList.AddRange(cliteSortIds);

            // Nothing is sent only when both lists are empty.
            if (blockIdList.Count == 0)
            {
                // 不做排序和更新
                return;
            }

            miscHelper.SelfBlockManager.SortBlockList(blockIdList);
            miscHelper.SelfBlockManager.AsyncUpdate();
        }

        /// <summary>
        /// Also called from the mouse-move handler with null arguments, so it must not use sender
        /// or e.
        /// </summary>
        private void UC_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            DropPopup.IsOpen = false;
            _yPos = 0;
            Mouse.OverrideCursor = null;
            // Without a drag in progress, only the visual state is reset and the order is not
            // saved.
            if (this._sourcePerson is null)
            {
                return;
            }

            try
            {
                var item = this._sourcePerson.DataContext as SmartStockStrategyItemModel;
                if (item == null) return;
                item.ItemVisibility = Visibility.Visible;
                this.UC.Focus();
                // Cleared before saving so that a later mouse-up does not save again.
                this._sourcePerson = null;

                SortBlockAndUpdateAsync();
            }
            catch (Exception)
            {
            }
        }

        private ScrollViewer scrollViewer { get; set; }
        /// <summary>
        /// Converts pixel positions to item counts. For example, offset 280 / 56 gives TopIndex 5,
        /// and viewport 320 / 64 gives ViewCnt 5. The scroll viewer is kept for
        /// NewTbk_IsVisibleChanged.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            scrollViewer = sender as ScrollViewer;
            var visibleRange = new SmartStockPickVM.VisibleRange();
            visibleRange.TopIndex = (int)Math.Round(scrollViewer.VerticalOffset / 56);
            visibleRange.ViewCnt = (int)Math.Round(scrollViewer.ViewportHeight / 64);
            (base.DataContext as SmartStockPickVM).VisRange = visibleRange;
        }

        /// <summary>
        /// When the element becomes visible, scrolls the list back to the top, provided a scroll
        /// event has already captured the viewer and it is shown.
        /// </summary>
        private void NewTbk_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && scrollViewer != null && scrollViewer.IsVisible)
            {
                scrollViewer.ScrollToTop();
            }
        }
    }
}
