/*
 * Shows a page of securities as a grid of ChartCoupleView cells under a StockCompareBar and
 * registers itself with the shared CompareManager. An instance named "mainchart" forwards layout,
 * securities, security and block changes to the manager's current widget when that widget is named
 * "window". Index is the position of the first security on screen; assigning it reuses or lazily
 * creates Row×Column cells and collapses the rest. The mouse wheel and PageUp/PageDown move a page
 * at a time, Ctrl+4/9/6 switch between 2×2, 3×3 and 4×4 layouts, and F5 toggles the shared period
 * between trend and day.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Weldalio.Widgets
{
    public class StockCompareWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritiesSettable, IGridMultiStockCompareSettable, ISecuritySettable, IBlockSettable
    {
        #region 声明变量

        /// <summary>
        /// Its rows and columns are set only by SetColumnAndRow. Until then _Row and _Column are 0,
        /// so Index lays out no cells.
        /// </summary>
        readonly Grid grid;
        public StockCompareBar Bar { get; set; }
        readonly DockPanel panel = new();
        /// <summary>
        /// Cells are appended in slot order, so cell i shows Securities[Index + i] at row i /
        /// _Column, column i % _Column. Cells are never removed, only collapsed.
        /// </summary>
        public List<ChartCoupleView> ObserveCollections { get; set; } = new List<ChartCoupleView>();
        /// <summary>
        /// 当前对比模块显示的索引值
        /// </summary>
        private int _SelectedIndex;
        /// <summary>
        /// id:61672
        /// 缓存上一次传入的证券组
        /// </summary>
        private ICollection<Security> _securities;

        #endregion

        #region 构造函数

        /// <summary>
        /// 空构造函数 批量切换时 会调用
        /// </summary>
        /// <param name="parent"></param>
        public StockCompareWidget(ViewableModule parent) : base(parent)
        {
            grid = new Grid
            {
                Margin = new Thickness(2)
            };
            Name = "mainchart";
            Bar = new StockCompareBar();
            // The manager learns of every instance as it is built.
            CompareManager.Instance.RegistryWidget(this);

            Bar.ClickHandler = CompareManager.Instance.OnClickPopup;

            panel.AddChild(Bar, Dock.Top);

            panel.AddChild(grid, Dock.Top);

            Child = panel;

            MouseWheel += (sender, e) =>
            {
                // Scrolling up goes back one page, down to 0. Scrolling down goes forward so the
                // last page stays full. For example, with 10 securities in 2×2 at Index 4, down
                // gives min(10-4, 8) = 6 and then up gives max(0, 2) = 2. If there are fewer
                // securities than cells the result is negative, and Index ignores it.
                int newIndex = e.Delta > 0 ? Math.Max(0, Index - _Column * _Row) : Math.Min(Securities.Count - _Column * _Row, Index + _Column * _Row);
                Index = newIndex;
            };

            // This constructor handles keys on the tunnelling PreviewKeyDown. The keyed one uses
            // KeyDown, where a child that handles the key first stops it.
            PreviewKeyDown += StockCompareWidget_KeyDown;
        }


        public StockCompareWidget(string key, ViewableModule parent) : base(parent)
        {
            grid = new Grid
            {
                Margin = new Thickness(2)
            };
            Name = key;
            Bar = new StockCompareBar();
            CompareManager.Instance.RegistryWidget(this);
            // Only the instance keyed "window" gets the bar's return setup.
            if (key == "window")
            {
                Bar.SetBarReturn();
            }

            Bar.ClickHandler = CompareManager.Instance.OnClickPopup;
            panel.AddChild(Bar, Dock.Top);
            panel.AddChild(grid, Dock.Top);
            Child = panel;
            MouseWheel += (sender, e) =>
            {
                int newIndex = e.Delta > 0 ? Math.Max(0, Index - _Column * _Row) : Math.Min(Securities.Count - _Column * _Row, Index + _Column * _Row);
                Index = newIndex;
            };

            KeyDown += StockCompareWidget_KeyDown;
        }

        #endregion

        private void StockCompareWidget_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDownHappend(e);

            
        }
        /// <summary>
        /// Layout shortcuts return early when the layout is already active, so no reflow happens.
        /// Escape is delegated to the manager and marked handled. PageUp and PageDown use the same
        /// page arithmetic as the mouse wheel but leave the event unhandled.
        /// </summary>
        public void OnKeyDownHappend(KeyEventArgs e)
        {
            int temp = -1;
            if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.D4, ModifierKeys.Control) || Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad4, ModifierKeys.Control))
            {
                // 如果已经是这个模式就return
                if (_Row == 2 && _Column == 2)
                {
                    return;
                }

                SetColumnAndRow(2, 2);
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.D9, ModifierKeys.Control) || Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad9, ModifierKeys.Control))
            {
                if (_Row == 3 && _Column == 3)
                {
                    return;
                }

                SetColumnAndRow(3, 3);
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.D6, ModifierKeys.Control) || Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad6, ModifierKeys.Control))
            {

                if (_Row == 4 && _Column == 4)
                {
                    return;
                }

                SetColumnAndRow(4, 4);
            }
            else if(e.Key == Key.Escape)
            {
                CompareManager.Instance.OnEscCloseWindow();
                e.Handled = true;

            }
            else
            {
                switch (e.Key)
                {
                    case Key.PageUp:
                        temp = Math.Max(0, Index - _Column * _Row);
                        Index = temp;
                        break;


                    case Key.PageDown:
                        temp = Math.Min(Securities.Count - _Column * _Row, Index + _Column * _Row);
                        Index = temp;
                        break;

                    case Key.F5:

                        // Flips the period between trend and day through CompareManager rather
                        // than on the cells directly.
                        CompareManager.Instance.CurPeriod = CompareManager.Instance.CurPeriod == Periods.trend ? Periods.day : Periods.trend;
                        e.Handled = true;
                        break;
                    case Key.F8:

                        // F8 is passed on to the bar with a null sender.
                        Bar.StockCompareBar_KeyDown(null, e);
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// 竖向显示模块的行和列
        /// </summary>
        public int _Row { get; set; }
        public int _Column { get; set; }
        /// <summary>
        /// 设置行列方便刷新界面
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        public void SetColumnAndRow(int col, int row)
        {
            // The "mainchart" instance hands the layout change to the "window" widget and leaves
            // its own grid unchanged.
            if (CompareManager.Instance.CurStockCompareWidget.Name == "window" && Name == "mainchart")
            {
                ((IGridMultiStockCompareSettable)CompareManager.Instance.CurStockCompareWidget).SetColumnAndRow(col, row);
                return;
            }
            // ID:62351
            (CompareManager.Instance.CurStockCompareWidget.Parent as WeldalioWindow)?.Show();



            // The grid is rebuilt as equal star rows and columns. Cells keep their children, and
            // Index below reassigns their positions.
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();



            for (int i = 0; i < row; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }

            _Row = row;


            for (int i = 0; i < col; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            _Column = col;
            // ID:62335 布局切换后，需刷新当前窗口内证券数;
            Index = _SelectedIndex;

        }



        /// <summary>
        /// 显示模块的起始值
        /// </summary>
        public int Index
        {
            get => _SelectedIndex;
            set
            {
                // Negative values are ignored, which also absorbs the negative page arithmetic
                // when there are fewer securities than cells.
                if (value < 0) return;

                _SelectedIndex = value;

                // ElementAtOrDefault gives null when the index is past the end, so an Index at or
                // beyond Securities.Count skips the cell update.
                if (Securities?.ElementAtOrDefault(_SelectedIndex) != null)
                {

                    for (int i = 0; i < _Column * _Row; i++)
                    {
                        if(i < ObserveCollections.Count)
                        {
                            var coupleView = ObserveCollections[i];
                            if(coupleView is not null)
                            {
                                // Slots past the last security are collapsed but kept for reuse.
                                if(i + _SelectedIndex >= Securities.Count)
                                {
                                    coupleView.Visibility = Visibility.Collapsed;
                                    continue;
                                }

                                coupleView.Visibility = Visibility.Visible;
                                // The period goes in before the security, since a cell's chart
                                // group exists only after CurPeriod.
                                coupleView.CurPeriod = CompareManager.Instance.CurPeriod;

                                coupleView.Security = Securities.ElementAt(i + _SelectedIndex);
                                Grid.SetRow(coupleView, i / _Column);
                                Grid.SetColumn(coupleView, i % _Column);

                            }
                        }
                        else
                        {
                            // New cells are created only for slots that have a security. Since
                            // slots are visited in order, appending keeps list position equal to
                            // slot number.
                            if (i + _SelectedIndex < Securities.Count)
                            {
                                ChartCoupleView chartCoupleView = new ChartCoupleView
                                {
                                    Margin = new Thickness(2)
                                };
                                ObserveCollections.Add(chartCoupleView);

                                chartCoupleView.CurPeriod = CompareManager.Instance.CurPeriod;

                                // When linkage is on, the cell under the mouse drives the others.
                                // Each other visible cell moves its crosshair to the same date and
                                // to the mouse's Y in the hovered cell.
                                chartCoupleView.ChartGroup.As<IChartGroupForMultiChart>().RegistryFuncCallBack((date, pointValue) =>
                                {
                                    if (!CompareManager.Instance.IsLinkageCrossLine)
                                    {
                                        return;
                                    }

                                    var MouseOverObject = ObserveCollections.FirstOrDefault(it => it.IsMouseOver);
                                    if (MouseOverObject is null)
                                    {
                                        return;
                                    }
                                    _ = MouseOverObject.ChartGroup.Child;
                                    // Any Y of 51 or less within the hovered cell is sent as 0;
                                    // larger values pass through unchanged.
                                    var pointY = Mouse.GetPosition(MouseOverObject).Y <= 51 ? 0 : Mouse.GetPosition(MouseOverObject).Y;
                                    ObserveCollections.ForEach(it =>
                                    {
                                        if (!it.IsMouseOver && it.IsVisible)
                                        {
                                            it.ChartGroup.Child.As<IChartGroupForMultiChart>().MoveToDateAndPointY(date, pointY);
                                        }
                                    }

                                    );
                                }
                               );

                                // The point is offered to every cell's current chart group, the
                                // clicked one included. The result is true if any of them
                                // processed it, and all cells run regardless.
                                chartCoupleView.MouseDoubleClickAction = point =>
                                {
                                    bool result = false;
                                    foreach (var item in ObserveCollections)
                                    {
                                        bool isProcessed = item.ChartGroup.Child.As<IChartGroupGetable>().CurrentChartGroup.OnAddtionalEventSolution(point);
                                        result |= isProcessed;
                                    }
                                    return result;
                                };

                                chartCoupleView.Security = Securities.ElementAt(i + _SelectedIndex);


                                // These flags are copied from the manager after Security, so the
                                // watch-tool decision uses the new security's market.
                                chartCoupleView.IsShowWatchTools = CompareManager.Instance.IsShowWatchTools;
                                chartCoupleView.IsShowFloatWindow = CompareManager.Instance.IsShowFloatWindow;
                                chartCoupleView.IsLinkageCrossLine = CompareManager.Instance.IsLinkageCrossLine;

                                grid.Children.Add(chartCoupleView);


                                Grid.SetRow(chartCoupleView, i / _Column);
                                Grid.SetColumn(chartCoupleView, i % _Column);

                            }
                        }
                    }
                }

                // 修改行列的时候隐藏模块
                for(int i = _Column * _Row; i < ObserveCollections.Count; ++i)
                {
                    ObserveCollections[i].Visibility = Visibility.Collapsed;
                }
           
            }
        }

        /// <summary>
        /// Setting it only stores the collection, toggles grid visibility and may forward it to the
        /// "window" widget. The cells refresh the next time Index is assigned.
        /// </summary>
        public ICollection<Security> Securities
        {
            get => _securities;
            set
            {
                _securities = value;
                // Hidden, unlike Collapsed, keeps the grid's layout space while it is empty.
                grid.Visibility = _securities.Count > 0 ? Visibility.Visible : Visibility.Hidden;

                if (CompareManager.Instance.CurStockCompareWidget.Name == "window" && Name == "mainchart")
                {
                    ((ISecuritiesSettable)CompareManager.Instance.CurStockCompareWidget).Securities = _securities;
                    CompareManager.Instance.ShowWindow();
                }
            }
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// 证券代资公
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Ignored for bad values or an empty list. Otherwise the page starts at the security's
        /// position. A security missing from the list gives IndexOf -1, which Index ignores, though
        /// _security is still updated.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (Security.IsNullOrBad(value))
                {
                    return;
                }

                if (Securities.Count <= 0)
                {
                    return;
                }

                if (CompareManager.Instance.CurStockCompareWidget.Name == "window" && Name == "mainchart")
                {
                    CompareManager.Instance.CurStockCompareWidget.As<ISecuritySettable>().Security = value;
                    return;
                }

                _security = value;
                Index = Securities.ToList().IndexOf(value);
            }
        }

        /// <summary>
        /// 板块名
        /// </summary>
        private Block _block = Block.BadBlock;
        public Block Block
        {
            get => _block;

            set
            {
                // The change is skipped only when the blocks compare equal and their names match.
                // Every other assignment reports through SendShow, then renames the bar,
                // forwarding first when this is the "mainchart" instance.
                if (_block == value)
                {
                    if (_block?.name == value?.name)
                    {
                        return;
                    }
                }

                _block = value;
                WeldalioBratenor.Current.SendShow(25151, new[] { "h_多股同列" });
                if (CompareManager.Instance.CurStockCompareWidget.Name == "window" && Name == "mainchart")
                {
                    CompareManager.Instance.CurStockCompareWidget.As<IBlockSettable>().Block = _block;
                    Bar.SetName(_block.name);
                    return;
                }


                Bar.SetName(_block.name);
            }
        }

        public bool is_sort_default_header { get; set; }

        /// <summary>
        /// Reports the manager's current widget name, not this instance's Name.
        /// </summary>
        public string DisplayName => CompareManager.Instance.CurStockCompareWidget.Name;

        public override void MarketChanged(string market) { }

        /// <summary>
        /// Runs only once loaded. Every indicator name except the "fenshi9zhuan" entry is passed
        /// through Languages, and the manager's dictionary is replaced with the result before the
        /// bar refreshes its language.
        /// </summary>
        public override void StartDataFeed()
        {
            if (IsLoaded)
            {
                Bar?.SetName(Block.name);
                var temp = new Dictionary<string, string>();
                foreach (var key in CompareManager.Instance.IndicatorKeyNamePair.Keys)
                {
                    if (key == "fenshi9zhuan")
                    {
                        temp[key] = CompareManager.Instance.IndicatorKeyNamePair[key];
                    }
                    else
                    {
                        temp[key] = Languages.GetCurrentLanguageText(CompareManager.Instance.IndicatorKeyNamePair[key]);
                    }
                }
                CompareManager.Instance.IndicatorKeyNamePair = temp;
                Bar?.SetLanguage();
            }
        }

        public override void StopDataFeed() { }

        /// <summary>
        /// Replaces the hovered cell's security and writes it into the current widget's list at
        /// Index plus the cell's position, then reassigns that list. A hovered cell from another
        /// widget gives IndexOf -1, so the slot is Index - 1. Out-of-range slots throw, and the
        /// exception is logged as a warning.
        /// </summary>
        public void UpdateSecurity(Security security)
        {
            if (CompareManager.Instance.CurMouseOverGroupView is null)
            {
            }
            else
            {
                try
                {

                    CompareManager.Instance.CurMouseOverGroupView.Security = security;
                    int index = Index + ObserveCollections.IndexOf(CompareManager.Instance.CurMouseOverGroupView);
                    var temp = (CompareManager.Instance.CurStockCompareWidget as ISecuritiesSettable).Securities.ToList();
                    temp[index] = security;

                    (CompareManager.Instance.CurStockCompareWidget as ISecuritiesSettable).Securities = temp;
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex.Message, true);
                }
            }
        }


    }
}
