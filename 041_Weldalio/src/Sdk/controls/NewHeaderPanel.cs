/*
 * Builds a collapsible group: a header with an arrow icon and a localized name, and under it a
 * list of NewDataItemPanel rows, each wrapped in a ListBoxItem. Rows are created either at once or
 * queued on the dispatcher, and a version counter drops queued work from earlier loads.
 * _diyItemPanleList mirrors the rows in _dataPanel. SetImage, SetSpecialIndex and UpdatePanelList
 * go through it to change the state, visibility or data of the rows. A press on a row raises
 * ClickHandler with that row's IsMinsImge flag.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Sdk.Controls
{
    public class NewHeaderPanel : UserControl
    {
        #region 委托

        /// <summary>
        /// IsAdd receives the clicked row's IsMinsImge value.
        /// </summary>
        public delegate void ClickEventHandler(object sender, bool IsAdd);

        public ClickEventHandler ClickHandler { get; set; }

        #endregion 委托

        #region 字段

        /// <summary>
        /// Holds the same rows as _dataPanel, in the same order. Clear empties both together.
        /// </summary>
        private readonly List<NewDataItemPanel> _diyItemPanleList = new List<NewDataItemPanel>();

        /// <summary>
        /// Starts collapsed, so the group opens closed until it is toggled or Expand is called.
        /// </summary>
        private readonly DockPanel _dataPanel = new DockPanel { Visibility = Visibility.Collapsed };
        private readonly WeldalioIcon _detailimage = new WeldalioIcon("DrawingGroup.DiyRight");

        private readonly Label _detailImgLable;
        private readonly WeldalioIcon _downimage = new WeldalioIcon("DrawingGroup.DiyDown");

        private readonly Label _headerNameBlock = new Label();
        private readonly string _displayName = string.Empty;
        /// <summary>
        /// Goes up on each InitDataItems call. A queued row is built only if its captured version
        /// still matches.
        /// </summary>
        private int _loadVersion;

        #endregion 字段

        #region 构造函数

        public NewHeaderPanel(string name)
        {
            Focusable = false;
            _detailimage.SizePattern = IconSizePattern.Middle;
            _downimage.SizePattern = IconSizePattern.Middle;
            _displayName = name;
            _headerNameBlock.SetForegroundKey(BrushKeys.C1);

            _detailImgLable = new Label
            {
                Content = _detailimage,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = ThickNessHelper.zero,
                Margin = new Thickness(0, 0, 3, 0)
            };

            DockPanel.SetDock(_detailImgLable, Dock.Left);
            DockPanel.SetDock(_headerNameBlock, Dock.Left);
            var headerPanel = new DockPanel { LastChildFill = false, Background = System.Windows.Media.Brushes.Wheat };

            headerPanel.Children.Add(_detailImgLable);
            headerPanel.Children.Add(_headerNameBlock);
            headerPanel.SetBackgroundKey(BrushKeys.F2);

            // The header is docked at the top, and _dataPanel, as the last child, fills the rest.
            var control = new DockPanel();
            DockPanel.SetDock(headerPanel, Dock.Top);
            control.Children.Add(headerPanel);
            control.Children.Add(_dataPanel);
            // Toggles the list and swaps the right-arrow icon for the down-arrow icon when the
            // list is open.
            _detailImgLable.PreviewMouseDown += (sender, e) =>
            {
                _dataPanel.Visibility = _dataPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                _detailImgLable.Content = _dataPanel.Visibility == Visibility.Visible ? _downimage : _detailimage;
            };

            _headerNameBlock.PreviewMouseDown += (sender, e) =>
            {
                // Passes the same event on to the arrow label, so a press on the name toggles the
                // list too.
                _detailImgLable.RaiseEvent(e);
            };
            Margin = new Thickness(3, 0, 0, 0);
            Content = control;
            Loaded += NewHeaderPanel_Loaded;
        }

        private void NewHeaderPanel_Loaded(object sender, RoutedEventArgs e)
        {
            _headerNameBlock.Content = Languages.GetCurrentLanguageText(_displayName, true);
        }

        #endregion 构造函数

        #region 方法

        /// <summary>
        /// Only opens the list, unlike the click toggle, and is safe to call when it is already
        /// open.
        /// </summary>
        public void Expand()
        {
            _dataPanel.Visibility = Visibility.Visible;
            _detailImgLable.Content = _downimage;
        }

        /// <summary>
        /// 加载数据项
        /// </summary>
        public void InitDataItems(List<OverlapSecuritiy> list, bool asynchronous, List<Security> secList = null)
        {
            // Old rows are removed first, so a reload replaces the rows rather than adding to
            // them.
            Clear();
            var version = ++_loadVersion;
            foreach (var item in list)
            {
                // IndexOf finds the first equal element, so duplicates share an index. For [A, B,
                // A], the indices are 0, 1, 0.
                var index = list.IndexOf(item);

                if (asynchronous)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Skips the row if the control is hidden or a newer load has started. A
                        // skipped row is not retried later.
                        if (!IsVisible || version != _loadVersion)
                            return;

                        InitItem(item, index, secList);
                    }), DispatcherPriority.Background);
                }
                else
                {
                    InitItem(item, index, secList);
                }
            }
        }

        private void InitItem(OverlapSecuritiy item, int index, List<Security> secList)
        {
            // A null secList gives false. Otherwise the flag is true when any entry equals
            // item.Security under ==.
            var panel = new NewDataItemPanel(item, ClickImage) { Height = 21, Margin = new Thickness(15, 0, 0, 0), IsMinsImge = secList == null ? false : secList.Any(s => s == item.Security) };
            Grid.SetRow(panel, index);
            var childrec = new ListBoxItem { Height = 21 };
            childrec.Content = panel;
            childrec.Padding = new Thickness(2, 0, 0, 0);
            // Stacking at Dock.Top keeps the rows in the order they were added.
            DockPanel.SetDock(childrec, Dock.Top);
            _dataPanel.Children.Add(childrec);
            _diyItemPanleList.Add(panel);
        }

        private void ClickImage(object sender, EventArgs e)
        {
            // The sender is the row, because NewDataItemPanel.DoHandler passes itself.
            var tempSender = sender as NewDataItemPanel;
            ClickHandler?.Invoke(sender, tempSender.IsMinsImge ? true : false);
        }

        /// <summary>
        /// 设置图片
        /// </summary>
        public void SetImage(List<Security> secList)
        {
            foreach (var item in _diyItemPanleList)
            {
                var sec = (OverlapSecuritiy)item.Tag;
                // Recomputes each existing row's flag from secList. Passing null throws, since Any
                // rejects a null source.
                item.IsMinsImge = secList.Any(f => f == sec.Security);
            }
        }

        /// <summary>
        /// 设置特殊索引
        /// </summary>
        public void SetSpecialIndex(Security sec)
        {
            // Only rows created so far are affected. Rows still queued for asynchronous loading
            // keep their default visibility.
            foreach (var item in _diyItemPanleList)
            {
                var listbox = FindListBoxItem(item);
                if (listbox != null)
                {
                    var info = item.Tag as OverlapSecuritiy;
                    // Each row is first shown or hidden depending on whether its own security is
                    // null or bad.
                    listbox.Visibility = Security.IsNullOrBad(info.Security) ? Visibility.Collapsed : Visibility.Visible;
                    // For index markets only, market-index rows, industry-index rows and the row
                    // for sec itself are also hidden.
                    if (sec.Market.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry, Markets.USKI, Markets.UZKI))
                    {
                        var overlapSec = (OverlapSecuritiy)item.Tag;
                        if (overlapSec.Kind == OverlapKind.MarketIndex || overlapSec.Kind == OverlapKind.IndustryIndex || overlapSec.Security.CompareTo(sec) == 0)
                        {
                            listbox.Visibility = Visibility.Collapsed;
                            continue;
                        }
                    }
                }
            }
        }

        public ListBoxItem FindListBoxItem(NewDataItemPanel panel)
        {
            // A linear search comparing ListBoxItem contents. It returns null when the panel is
            // not in the list.
            foreach (var item in _dataPanel.Children)
            {
                if ((item as ListBoxItem).Content == panel)
                {
                    return item as ListBoxItem;
                }
            }
            return null;
        }

        public void UpdatePanelList(List<OverlapSecuritiy> overlapSecurities)
        {
            foreach (var item in _diyItemPanleList)
            {
                var sec = item.Tag as OverlapSecuritiy;
                // Matches by Kind only, so the first entry of each kind wins.
                var ov = overlapSecurities.FirstOrDefault(f => f.Kind == sec.Kind);
                if (ov != null)
                {
                    // Writes into the OverlapSecuritiy held in the row's Tag. The row's name text
                    // is not refreshed, because NewDataItemPanel copied the name when it was
                    // built.
                    sec.SecurityString = ov.SecurityString;
                    sec.SecurityName = ov.SecurityName;
                }
                else
                {
                    // With no match, only these three kinds lose their SecurityString. Rows of
                    // other kinds keep their old values.
                    if (sec.Kind == OverlapKind.IndustryIndex || sec.Kind == OverlapKind.HongKongStock || sec.Kind == OverlapKind.ConvertibleBond)
                    {
                        sec.SecurityString = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// 清空列表
        /// </summary>
        public void Clear()
        {
            _dataPanel.Children.Clear();
            _diyItemPanleList.Clear();
        }

        #endregion 方法
    }
}
