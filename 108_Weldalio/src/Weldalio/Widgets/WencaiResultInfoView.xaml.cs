/*
 * Builds a stock-screening side panel whose grid shows four rows of clickable query chips (search
 * history, hot recommendations, hot industries, hot concepts). The chips are fed by observable
 * collections on the shared SmartStockPickVM singleton, and the same class holds handlers for the
 * results toolbar, a block-picking popup and a self-stock limit tip. The constructors set that
 * singleton as DataContext, then InitRecommendContext lays out the grid columns and calls
 * AddNewRowOfContent once per row. Each row gets an icon or a delete label, a title, and a
 * WrapPanel of chip buttons that subscribes to its collection only while loaded and hides or shows
 * the row as the collection empties or fills. Several click handlers also send a numbered action
 * with fixed key, mouse and label inputs through IWeldalioBratenor, and history is saved when the
 * grid unloads and when the main window closes while this view is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Sdk.Controls;
using Weldalio.Context.Misc;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using System.Collections.ObjectModel;
using Weldalio.Table.BaseModel;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Table;
using Weldalio.UI.Controls;
using Weldalio.UI.Attach;
using BratenorKeyInput = Weldalio.Context.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Context.BratenorMouseInput;
using Functions = Weldalio.Context.Misc.Functions;

namespace Weldalio.Widgets
{
    /// <summary>
    /// WencaiResultInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class WencaiResultInfoView : UserControl
    {
        /// <summary>
        /// Each of these four properties is re-read from WeldalioContextHelper on every access
        /// rather than cached; the last three use ?. so they yield null when no context is set.
        /// </summary>
        public IWeldalioContext context => WeldalioContextHelper.WeldalioContext;

        public IDataAccessor Accessor => WeldalioContextHelper.WeldalioContext?.DataAccessor;

        /// <summary>
        /// The bratenor interface is looked up through GetInterface on each access;
        /// StockBlockBtn_Click is the only caller in this class that reaches it through ?.
        /// </summary>
        public IWeldalioBratenor weldalioBratenor => WeldalioContextHelper.WeldalioContext?.GetInterface<IWeldalioBratenor>();

        public IMiscHelper miscHelper => WeldalioContextHelper.WeldalioContext?.MiscHelper;

        /// <summary>
        /// Pixel width of the fourth grid column, 230 unless the second constructor passes another
        /// value; it is read only in InitRecommendContext, so it must be assigned before that call.
        /// </summary>
        private double _GridColWidth = 230;

        /// <summary>
        /// Order matters: InitializeComponent creates the named XAML elements such as gridinfoView
        /// and AutoCkb, and DataContext must already hold the view model before
        /// InitRecommendContext casts it to SmartStockPickVM to reach its collections.
        /// </summary>
        public WencaiResultInfoView()
        {
            this.InitializeComponent();
            this.DataContext = SmartStockPickVM.CurIntance;
            InitRecommendContext();
        }

        /// <summary>
        /// Same sequence as the default constructor, with the width stored first so the fourth
        /// column uses colWidth, e.g. 180 gives a 180-pixel column.
        /// </summary>
        public WencaiResultInfoView(double colWidth)
        {
            _GridColWidth = colWidth;
            this.InitializeComponent();
            this.DataContext = SmartStockPickVM.CurIntance;
            InitRecommendContext();
        }

        /// <summary>
        /// Chip click handler: Tag carries the boxed row index set in AddNewButton, so case 0 is
        /// the history row and cases 1 to 3 the three hot rows; every case sends the same action
        /// number and inputs and differs only in the last label, and any other Tag sends nothing.
        /// The query itself runs through the button's command, not here.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            switch (button.Tag)
            {
                case 0:
                    weldalioBratenor.SendActionNew(25017,
                       new BratenorKeyInput
                       {
                           Ctrl_press = true,
                           Key_value = Key.X,
                       },
                       new BratenorMouseInput
                       {
                           Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                           Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                           Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                       },
                    new string[] { "选股", "智能选股", "条件选股", "搜索历史" });
                    break;
                case 1:
                    weldalioBratenor.SendActionNew(25017,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                    new string[] { "选股", "智能选股", "条件选股", "热搜问句" });
                    break;

                case 2:
                    weldalioBratenor.SendActionNew(25017,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                    new string[] { "选股", "智能选股", "条件选股", "行业热榜" });
                    break;

                case 3:
                    weldalioBratenor.SendActionNew(25017,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,

                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal, 
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                      },
                    new string[] { "选股", "智能选股", "条件选股", "概念热榜" });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates one chip whose text is the query string; clicking it runs UpdateSelectedCommand
        /// with that same text as parameter and raises OnButtonClick for reporting. DataContext
        /// must already be a SmartStockPickVM, otherwise the as-cast yields null and reading the
        /// command throws.
        /// </summary>
        private Button AddNewButton(string name, int iRow)
        {
            var btn = new WeldalioSecondaryBorderButton()
            {
                Tag = iRow,
                Margin = new Thickness(2, 3, 0, 1),
                Content = name,
                Size = WidgetSize.Small,
            };
            btn.SetValue(Button.CommandProperty, (DataContext as SmartStockPickVM).UpdateSelectedCommand);
            btn.SetValue(Button.CommandParameterProperty, btn.Content);
            btn.Click += OnButtonClick;
            return btn;
        }

        /// <summary>
        /// Builds the chip panel for one row; iCol and iRow place it in the grid, and iRow also
        /// decides the insert order of new chips and which grid children are shown or hidden with
        /// the collection.
        /// </summary>
        private WrapPanel AddNewItemList(ObservableCollection<string> source, int iCol, int iRow, bool isHistrory = false)
        {
            var wrapPanel = new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                MaxHeight = 25,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 2)
            };

            // This keeps the row's chips in step with the source collection. The handler is
            // attached while the panel is loaded, and the chips are rebuilt from the collection
            // each time it is attached.
            NotifyCollectionChangedEventHandler onChanged = (sender, e) =>
            {
                //如果在UI线程跳过线程切换
                this.Dispatcher.Invoke(() =>
                {
                    // Add appends chips in collection order except in row 0, where each new item
                    // is inserted at the front: rebuilding from [a, b, c] yields chips c, b, a, so
                    // the last item of the collection shows first.
                    if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
                    {
                        foreach (string newItem in e.NewItems)
                        {
                            // 如果是历史搜索栏，有新添加进来放前面
                            if (iRow == 0)
                                wrapPanel.Children.Insert(0, AddNewButton(newItem, iRow));
                            else
                                wrapPanel.Children.Add(AddNewButton(newItem, iRow));
                        }
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
                    {
                        // Walks backwards so RemoveAt does not shift the indexes still to visit;
                        // every chip whose text matches a removed item is dropped, duplicates
                        // included, since matching is by the text AddNewButton set.
                        for (var it = wrapPanel.Children.Count - 1; it >= 0; it--)
                        {
                            var btn = wrapPanel.Children[it] as Button;
                            var content = btn.Content.ToString();
                            if (e.OldItems.Contains(content))
                            {
                                wrapPanel.Children.RemoveAt(it);
                            }
                        }
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Reset)
                    {
                        // Reset, raised by Clear and by the Loaded handler below, drops all chips;
                        // other actions such as Replace or Move leave the chips as they are.
                        wrapPanel.Children.Clear();
                    }

                    // 当集合没有数据，显示的那个头打开关闭显示状态
                    var sour = sender as ObservableCollection<string>;
                    // The row's elements are found by their Grid.Row value, so this relies on each
                    // row index being used by one row of this grid only, as the four calls in
                    // InitRecommendContext do.
                    if (sour != null)
                    {
                        // 先把当前Grid中所有的组件取出来
                        var childList = gridinfoView.Children.OfType<UIElement>()
                        .Where(it => (int)it.GetValue(Grid.RowProperty) == iRow)
                        .ToList();
                        // An empty collection collapses every element of the row, icon or delete
                        // label, title and chip panel, and because the row height is Auto the row
                        // then takes no space.
                        if (sour.Count == 0)
                        {
                            // 全部隐藏
                            for (var i = 0; i < childList.Count; i++)
                            {
                                var item = childList[i];
                                item.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // 判断是否需要打开
                            for (var i = 0; i < childList.Count; i++)
                            {
                                var item = childList[i];
                                // Stops at the first element already visible, since the row's
                                // elements are shown and hidden together; a row collapsed earlier
                                // is reopened once its collection gains items.
                                if (item.Visibility == Visibility.Visible) break;
                                item.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
                );
            };
            // On each load the handler is removed then added, so repeated Loaded events never
            // subscribe it twice; the Reset call clears stale chips and hides the row when the
            // collection is empty, and the Add call with a copy of the whole collection rebuilds
            // the chips.
            wrapPanel.Loaded += (s, e) =>
            {
                source.CollectionChanged -= onChanged;
                source.CollectionChanged += onChanged;
                onChanged(source, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                if (source.Count > 0)
                    onChanged(source, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, source.ToList()));
            };
            // Unsubscribing on unload stops the shared view-model's collection from holding this
            // closure, and with it the panel and view, and from updating chips that are off
            // screen.
            wrapPanel.Unloaded += (s, e) => source.CollectionChanged -= onChanged;
            wrapPanel.Tag = isHistrory;
            Grid.SetColumn(wrapPanel, iCol);
            // Spanning columns 2 and 3 lets chips use the fixed-width column too; in the history
            // row the delete label sits in column 3, inside this span.
            Grid.SetColumnSpan(wrapPanel, 2);
            wrapPanel.Margin = new Thickness(0, 4, 24, 2);
            Grid.SetRow(wrapPanel, iRow);

            return wrapPanel;
        }

        /// <summary>
        /// Only non-history rows get this icon, placed in column 0.
        /// </summary>
        private Path AddNewIcon(bool isHistrory,  int iCol, int iRow)
        {
            var ico = new Path
            {
                Height = 16,
                Width = 16,
                Stretch = Stretch.None,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 2, -4, 0),
            };
            // Glyph and fill are dynamic resource references, so they follow resource changes
            // without rebuilding the icon.
            ico.SetResourceReference(Path.DataProperty, "DrawingGroup.Block.Hot");
            ico.SetResourceReference(Path.FillProperty, "Brush.Red6");
            Grid.SetColumn(ico, iCol);
            Grid.SetRow(ico, iRow);
            return ico;
        }

        /// <summary>
        /// 添加删除历史记录按钮
        /// </summary>
        /// <param name="source"></param>
        /// <param name="iCol"></param>
        /// <param name="iRow"></param>
        /// <returns></returns>
        private Label AddDelButton(ObservableCollection<string> source, int iCol, int iRow)
        {
            // The delete control is a Label holding an icon rather than a Button, so it reacts
            // through MouseDown instead of Click; the icon turns red on hover through
            // IconFillHoverKey.
            var bt = new Label()
            {
                Margin = new Thickness(16, 10, 8, 2),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Content = new WeldalioIcon("DrawingGroup.History.Delete")
                        {
                            IconStretch = Stretch.None,
                            IconFillHoverKey = "Brush.Red6",
                        },
            };
            bt.SetResourceReference(Control.BorderBrushProperty, "Brush.F4");
            bt.MouseDown += (sender, e) =>
            {
                if (!(sender is Label))
                    return;
                // The Reset that follows reaches the row-0 panel's handler, which removes all
                // chips and collapses the whole history row, this label included; the cleared
                // history is persisted later by SaveHistoryConfig.
                source.Clear();             // 这个会触发当前Grid删除的XXX事件
            };

            Grid.SetColumn(bt, iCol);
            Grid.SetRow(bt, iRow);
            return bt;
        }

        private TextBlock AddNewTitle(string text , int iCol, int iRow, bool isHistrory = false)
        {
            // The history row's title is top- and right-aligned with a larger top margin, other
            // titles are centred vertically and left-aligned; text is handed to SetTextKey as a
            // key.
            var tb = new TextBlock
            {
                VerticalAlignment = isHistrory?VerticalAlignment.Top: VerticalAlignment.Center,
                Margin = isHistrory? new Thickness(0, 8, 12, 4) : new Thickness(0, 6, 2, 0),
                HorizontalAlignment = isHistrory ? HorizontalAlignment.Right : HorizontalAlignment.Left,
            };
            tb.SetFontSizeKey("FontSize.Smaller");
            tb.SetTextKey(text);
            tb.SetForegroundKey("Brush.C1");

            Grid.SetColumn(tb, iCol);
            Grid.SetRow(tb, iRow);
            return tb;
        }

        /// <summary>
        /// 添加一个新的行的内容, 行为title+内容,
        /// </summary>
        /// <param name="textKey">title</param>
        /// <param name="source">内容</param>
        /// <param name="curRow">当前行数</param>
        private void AddNewRowOfContent(string textKey , 
            ObservableCollection<string> source,
            int curRow ,
            bool isHistrory = false)
        {
            // Each call appends one Auto-height row definition and uses curRow as given, so
            // callers keep curRow equal to the index of the row this adds, in order 0, 1, 2, 3.
            var rd = new RowDefinition { Height = GridLength.Auto };
            this.gridinfoView.RowDefinitions.Add(rd);

            // The history row gets a delete label in column 3 instead of the icon in column 0.
            var ic = isHistrory ? (UIElement)AddDelButton(source ,3, curRow) : AddNewIcon(isHistrory, 0, curRow);            
            var tb = AddNewTitle(textKey, 1, curRow, isHistrory);
            var wp = AddNewItemList(source, 2, curRow, isHistrory);

            this.gridinfoView.Children.Add(ic);
            this.gridinfoView.Children.Add(tb);
            this.gridinfoView.Children.Add(wp);
        }

        //根据配置初始化
        private void InitRecommendContext()
        {
            // AutoCkb is hidden when the SELFSYNC_ONWITHLOGOUT setting reads false, queried with
            // true as second argument; tbSaveLocal is shown only when IWENCAI_STRATEGY_LOCALSYNC
            // reads true, queried with false.
            if (!miscHelper.SpecialConfig.GetSpecialConfig(Functions.SELFSYNC_ONWITHLOGOUT, true))
            {
                this.AutoCkb.Visibility = Visibility.Collapsed;
            }

            if (miscHelper.SpecialConfig.GetSpecialConfig(Functions.IWENCAI_STRATEGY_LOCALSYNC, false))
            {
                this.tbSaveLocal.Visibility = Visibility.Visible;
            }

            // Four columns: icon and title size to content, column 2 takes the remaining width,
            // and column 3 is fixed at _GridColWidth pixels.
            this.gridinfoView.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            this.gridinfoView.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            this.gridinfoView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            //加这个看文档1如果列的宽度不是按像素(比如百分比*)只能设置一个MinWidth
            this.gridinfoView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(_GridColWidth, GridUnitType.Pixel) });

            // 历史搜索列
            AddNewRowOfContent(
                "SmartStockPick.SearchHistory", 
                (DataContext as SmartStockPickVM).SearchHistorys,
                0 ,true);

            //这个是热门推荐
            AddNewRowOfContent(
                "SmartStockPick.HotRecommend",
                (DataContext as SmartStockPickVM).HotRecommends,
                1);

            AddNewRowOfContent(
                "SmartStockPick.HotIndustry",
                (DataContext as SmartStockPickVM).HotIndustrys,
                2);

            //概念
            AddNewRowOfContent(
                "SmartStockPick.HotConcept",
                (DataContext as SmartStockPickVM).HotConcepts,
                3);

            //关闭事件
            var mainWindow = Application.Current.MainWindow;
            // Saves history when the application's main window closes, but only while this view is
            // loaded; after unload the grid's own Unloaded handler has already saved.
            EventHandler onMainWindowClosed = (s, e) =>
            {
                if (this.IsLoaded)
                    (this.DataContext as SmartStockPickVM).SaveHistoryConfig();
            };
            // Detach-before-attach keeps a single subscription across repeated loads, and the
            // Unloaded handler drops it so the main window does not keep this view referenced;
            // mainWindow is read once here, so a later change of Application.MainWindow is not
            // followed.
            this.Loaded += (s, e) =>
            {
                mainWindow.Closed -= onMainWindowClosed;
                mainWindow.Closed += onMainWindowClosed;
            };
            this.Unloaded += (s, e) => mainWindow.Closed -= onMainWindowClosed;

            // Work is queued at DispatcherPriority.Loaded instead of running inside the event, so
            // it runs in a later dispatcher pass; history is loaded before the hot recommendations
            // are requested and awaited.
            this.gridinfoView.Loaded += async (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(async () =>
                {
                    (this.DataContext as SmartStockPickVM).LoadHistoryConfig();

                    await (this.DataContext as SmartStockPickVM).UpdateHotRecommend();

                }), DispatcherPriority.Loaded);
            };

            // Saves history each time the grid unloads, alongside the main-window close path.
            this.gridinfoView.Unloaded += (s, e) =>
            {
                (this.DataContext as SmartStockPickVM).SaveHistoryConfig();
            };
        }
        
        /// <summary>
        /// 关键词处理弹出气泡，阻止事件冒泡到当前控件
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled so it stops bubbling before it reaches enclosing elements.
            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.BlockStockPopup.IsOpen = false;
            // Closes the block popup first, then opens the tip only when the self-stock option is
            // checked and held count plus current results exceeds the limit: with a limit of 500,
            // 480 held and 30 results give 510 and the tip opens, while 470 held gives exactly 500
            // and it does not.
            if(SmartStockPickVM.CurIntance.SelfStockIscheck
                &&(SmartStockPickVM.CurIntance.SelfSecuritesCount
                + SmartStockPickVM.CurIntance._curSecurities.Count) 
                > miscHelper.SelfBlockManager.MaxCountOfSecurityInBlock)
            {
                SelfStockTip.IsOpen = true;
                // The tip outline is built from the tip grid's declared Width and Height, not its
                // actual size.
                SelfStockTipPath.Data = PopopHelper.GetPathGeometry(
                    SelfStockTipGrid.Width,
                    SelfStockTipGrid.Height,
                    0.0,
                    7.0,
                    0.5, Weldalio.Sdk.Direction.top);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.BlockStockPopup.IsOpen = false;
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            // The new-group action is reported before any dialog opens, whatever the outcome.
            this.weldalioBratenor.SendActionNew(25021,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                    new string[] { "选股", "智能选股", "新建分组" });
            // StaysOpen is held true while the dialogs below run, so the popup stays up when focus
            // moves to them, and it is set back to false at the end.
            this.BlockStockPopup.StaysOpen = true;
            // At or above MaxCount, e.g. 20 groups against a limit of 20, only the limit tip is
            // shown and no group is created.
            if (miscHelper.SelfBlockManager.GetAllBlockListCount() >= miscHelper.SelfBlockManager.MaxCount)
            {
                miscHelper.SelfBlockManager.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(this));
            }
            else
            {
                Core.Block newBlock = miscHelper.SelfBlockManager.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(this), "");
                // Only a block not flagged IsBad is added, at index 0 in both BlockStockManager
                // and the view-model collection so it shows first; the popup outline is then
                // recomputed for the taller list.
                if (!newBlock.IsBad)
                {
                    BlockStockManager.current.InsertBlock(newBlock.name, newBlock.id, 0);
                    SmartStockPickVM.CurIntance.BlockStockCollection.Insert(0, new SmartStockBlockStockItemModel()
                    {
                        BlockId = newBlock.id,
                        SecuritesCount = 0,
                        BlockName = newBlock.name
                    });

                    this.Popup_path.Data = PopopHelper.GetPathGeometry(
                        this.Popup_grid.ActualWidth,
                        this.Row1.ActualHeight + this.Row2.ActualHeight + this.Row3.ActualHeight + 0.5,
                        0.0,
                        7.0,
                        0.7, Weldalio.Sdk.Direction.top);
                }
            }
            this.BlockStockPopup.StaysOpen = false;
        }

        private void StockBlockBtn_Click(object sender, RoutedEventArgs e)
        {
            this.weldalioBratenor?.SendActionNew(25020,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                new string[] { "选股", "智能选股", "加入分组" });            
            // The popup is opened and the event marked handled only when it was closed; a click
            // while it is open changes nothing here and lets the event continue.
            if (!(this.BlockStockPopup.IsOpen))
            {
                this.BlockStockPopup.IsOpen = true;
                // Outline height is the sum of the three rows' actual heights plus 0.5, e.g. 30 +
                // 120 + 32 gives 182.5.
                this.Popup_path.Data =PopopHelper.GetPathGeometry(
                    this.Popup_grid.ActualWidth,
                    this.Row1.ActualHeight+ this.Row2.ActualHeight + this.Row3.ActualHeight + 0.5,
                    0.0,
                    7.0,
                    0.7, Weldalio.Sdk.Direction.top);
                e.Handled = true;  //event's handled
            }
        }

        public void HotRecommendShowHandle(object sender, EventArgs e)
        {
            // sender carries a boxed bool, not the event source: true shows HotBorder, false
            // collapses it, and any other type makes the unboxing cast throw; unlike ResultIsNull
            // this runs on the calling thread.
            HotBorder.Visibility = ((bool)sender == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ResultIsNull(object sender, EventArgs e)
        {
            // Marshalled through Dispatcher.Invoke so callers on other threads can use it; sender
            // is a boxed bool, and true hides CountTbk.
            this.Dispatcher.Invoke(new Action(() => 
            {
                CountTbk.Visibility = ((bool)sender == true) ? Visibility.Collapsed : Visibility.Visible;
            }));
        }

        private void RecommendBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only reports the click; unlike a chip, this button runs no command here.
            weldalioBratenor.SendActionNew(25017,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                    new string[] { "选股", "智能选股", "条件选股", "热门推荐" });
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only reports the toggle; the auto-refresh state itself is not changed in this
            // handler.
            this.weldalioBratenor.SendActionNew(25018,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                    new string[] { "选股", "智能选股", "自动刷新" });
        }

        private void ManuallyRefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only reports a manual refresh; no refresh is started here.
            this.weldalioBratenor.SendActionNew(25019,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                    new string[] { "选股", "智能选股", "手动刷新" });

        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Reports turning auto-refresh off, under its own action number.
            this.weldalioBratenor.SendActionNew(24899,
                      new BratenorKeyInput
                      {
                          Ctrl_press = true,
                          Key_value = Key.X,
                      },
                      new BratenorMouseInput
                      {
                          Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                          Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                          Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                      },
                    new string[] { "选股", "智能选股", "取消自动刷新" });
        }

        private void ItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rebuilds the popup outline whenever the list inside it resizes, with the same height
            // sum used when the popup opens.
            this.Popup_path.Data = PopopHelper.GetPathGeometry(
                    this.Popup_grid.ActualWidth,
                    this.Row1.ActualHeight + this.Row2.ActualHeight + this.Row3.ActualHeight + 0.5,
                    0.0,
                    7.0,
                    0.7, Weldalio.Sdk.Direction.top);
        }

        public void MystrategyCountUpdate(object sender, EventArgs e)
        {
            // sender carries a count: an int 0 disables AutoCkb, any other int enables it, and a
            // sender that is not an int enables it.
            this.AutoCkb.IsEnabled = ((sender is int)) ? ((int)sender != 0) : true;
        }

        private void ItemsControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the selection change handled so it does not bubble up to enclosing selectors.
            e.Handled = true;
        }

        private void tbSaveLocal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reads the current query text, result securities and column layout from the
            // view-model singleton and passes them to the save window, then reports the action.
            string condition = SmartStockPickVM.CurIntance.SearchContent;
            List<Weldalio.Core.Security> securities = SmartStockPickVM.CurIntance._curSecurities;
            IDDtos[] columns = SmartStockPickVM.CurIntance.ColumnArray;
            miscHelper.SelfBlockManager.ShowStrategySaveWindow(condition, securities, columns);
            weldalioBratenor.SendActionNew(28930,
                  new BratenorKeyInput
                  {
                      Ctrl_press = true,
                      Key_value = Key.X,
                  },
                  new BratenorMouseInput
                  {
                      Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                      Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                      Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                  },
              new string[] { "自选", "策略板块", "策略板块.本地同步" });
        }

        private void WeldalioIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 是否展开表格
            var IsExpand = !SmartStockPickVM.CurIntance.IsExpandChucks;
            // Flips IsExpandChucks on the singleton, and the label sent is chosen from the new
            // state: false becoming true sends the expand label.
            SmartStockPickVM.CurIntance.IsExpandChucks = IsExpand;
            // Unlike the other reports this passes an empty BratenorKeyInput.
            weldalioBratenor.SendActionNew(28930,
                  new BratenorKeyInput(),
                  new BratenorMouseInput
                  {
                      Left_value = Weldalio.Context.BratenorUserInput.eUserInputMouseLeft,
                      Roll_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal,
                      Right_value = Weldalio.Context.BratenorUserInput.eUserInputpcAppNormal
                  },
              new string[] { "自选", "策略板块", IsExpand ? "解析结果展开": "解析结果收起" });
        }
    }
}
