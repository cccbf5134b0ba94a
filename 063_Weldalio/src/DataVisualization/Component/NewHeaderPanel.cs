/*
 * Builds the same collapsible header and item panel, with rows made from OverlapSecuritiy entries.
 * InitDataItems can build rows at once or queue each one on the dispatcher at Background priority.
 * loadVersion lets queued work from a superseded call drop itself. A click on a row forwards the
 * sender and the row's IsMinsImge to ClickHandler. SetImage, SetSpecialIndex and UpdatePanelList
 * adjust rows already built, and Clear empties both the panel and the list.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    public class NewHeaderPanel : UserControl
    {
        public Action<object, bool> ClickHandler { get; set; }

        private readonly WeldalioIcon detailimage;
        private readonly WeldalioIcon downimage;
        private readonly List<NewDataItemPanel> diyItemPanleList;
        private readonly DockPanel dataPanel;
        private readonly Label detailImgLable;
        private readonly Label headerNameBlock;
        private readonly string displayName;
        /// <summary>
        /// Incremented by each InitDataItems call; every queued callback compares its own value
        /// with this field.
        /// </summary>
        private int loadVersion;

        public NewHeaderPanel(string name)
        {
            this.detailimage = new WeldalioIcon("DrawingGroup.DiyRight") { SizePattern = IconSizePattern.Size4 };
            this.downimage = new WeldalioIcon("DrawingGroup.DiyDown") { SizePattern = IconSizePattern.Size4 };
            this.diyItemPanleList = new List<NewDataItemPanel>();
            this.dataPanel = new DockPanel() { Visibility = Visibility.Collapsed };
            this.headerNameBlock = new Label();
            this.displayName = string.Empty;
            Focusable = false;

            // The label text is set only in the Loaded handler, in the current language.
            displayName = name;
            headerNameBlock.SetForegroundKey(BrushKeys.C1);

            this.detailImgLable = new Label() { Content = this.detailimage, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 3, 0) };
            var secheader = new DockPanel() { LastChildFill = false };
            secheader.AddChild(this.detailImgLable);
            secheader.AddChild(this.headerNameBlock);
            secheader.SetBackgroundKey(BrushKeys.F2);
            var datapanel = new DockPanel();
            datapanel.AddChild(secheader, Dock.Top);
            datapanel.Children.Add(this.dataPanel);
            this.detailImgLable.PreviewMouseDown += (sender, e) =>
            {
                var b = this.dataPanel.Visibility == Visibility.Visible;
                this.dataPanel.Visibility = b ? Visibility.Collapsed : Visibility.Visible;
                b = this.dataPanel.Visibility == Visibility.Visible;
                this.detailImgLable.Content = b ? this.downimage : this.detailimage;
            };
            this.headerNameBlock.PreviewMouseDown += (sender, e) =>
            {
                this.detailImgLable.RaiseEvent(e);
            };

            this.Content = datapanel;
            Loaded += NewHeaderPanel_Loaded;
        }

        private void NewHeaderPanel_Loaded(object sender, RoutedEventArgs e)
        {
            headerNameBlock.Content = displayName.GetCurrentLanguageText();
        }

        public void Expand()
        {
            this.dataPanel.Visibility = Visibility.Visible;
            this.detailImgLable.Content = this.downimage;
        }

        /// <summary>
        /// Built synchronously, every row exists when this returns. Queued, a callback that runs
        /// while the control is not visible skips its item for good; no later retry adds it.
        /// secList only sets each row's starting IsMinsImge.
        /// </summary>
        public void InitDataItems(List<OverlapSecuritiy> list, bool asynchronous, List<Security> secList = null)
        {
            this.Clear();
            int version = ++this.loadVersion;
            foreach (var item in list)
            {
                // IndexOf returns the first match, so a repeated entry gets its first index;
                // example [a, b, a] gives rows 0, 1, 0, and the index only feeds Grid.SetRow.
                int index = list.IndexOf(item);
                if (asynchronous)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!this.IsVisible || version != this.loadVersion)
                        {
                            return;
                        }
                        // Queued items are added in queue order; items queued by an earlier call
                        // are skipped once a later call has started.
                        InitItem(item, index, secList);

                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
                else
                {
                    InitItem(item, index, secList);
                }
            }
        }

        private void InitItem(OverlapSecuritiy item, int index, List<Security> secList)
        {
            NewDataItemPanel dataItem = new NewDataItemPanel(item, this.ClickImage)
            {
                Height = 21,
                Margin = new Thickness(15, 0, 0, 0),
                IsMinsImge = (secList != null && secList.Any((s) => s == item.Security)),
            };
            Grid.SetRow(dataItem, index);
            var n = new ListBoxItem() { Height = 21d, Content = dataItem, Padding = new Thickness(2, 0, 0, 0) };
            this.dataPanel.AddChild(n, Dock.Top);
            this.diyItemPanleList.Add(dataItem);
        }

        private void ClickImage(object sender, EventArgs e)
        {
            // The sender is the row itself, because NewDataItemPanel passes this to its handler.
            this.ClickHandler?.Invoke(sender, (sender as NewDataItemPanel).IsMinsImge);
        }

        /// <summary>
        /// Recomputes every row; secList must not be null, since Enumerable.Any throws on a null
        /// source.
        /// </summary>
        public void SetImage(List<Security> secList)
        {
            foreach (var item in diyItemPanleList)
            {
                var sec = item.Tag as OverlapSecuritiy;
                item.IsMinsImge = secList.Any((f) => f == sec.Security);
            }
        }

        /// <summary>
        /// Rows whose security is null or bad stay hidden. For the listed index markets,
        /// RelateMarket and RelateBlock rows and the row equal to sec are also hidden. Rows with no
        /// ListBoxItem are skipped.
        /// </summary>
        public void SetSpecialIndex(Security sec)
        {
            foreach (var item in diyItemPanleList)
            {
                var lbItem = FindListBoxItem(item);
                if (lbItem is null)
                {
                    continue;
                }
                var panel = item.Tag as OverlapSecuritiy;
                lbItem.Visibility = Security.IsNullOrBad(panel.Security) ? Visibility.Collapsed : Visibility.Visible;
                if (sec.Market.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry, Markets.USKI, Markets.UZKI))
                {
                    var kind = (item.Tag as OverlapSecuritiy);
                    if (kind.Kind == Sdk.OverlapKind.RelateMarket || kind.Kind == Sdk.OverlapKind.RelateBlock || kind.Security.CompareTo(sec) == 0)
                    {
                        lbItem.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public ListBoxItem FindListBoxItem(NewDataItemPanel panel)
        {
            foreach (var item in this.dataPanel.Children)
            {
                var lbItem = item as ListBoxItem;
                if (lbItem.Content == panel)
                {
                    return lbItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Each row takes the first entry with the same Kind and copies its SecurityString and
        /// SecurityName into the tagged object in place. Rows with no match lose their
        /// SecurityString only if they are RelateBlock, TradeForm or RelateIndex. The row text is
        /// not refreshed, since the row keeps its own copy of the name.
        /// </summary>
        public void UpdatePanelList(List<OverlapSecuritiy> overlapSecurities)
        {
            foreach (var item in this.diyItemPanleList)
            {
                var sec = item.Tag as OverlapSecuritiy;
                var check = overlapSecurities.FirstOrDefault(f => f.Kind == sec.Kind);
                if (check is not null)
                {
                    sec.SecurityString = check.SecurityString;
                    sec.SecurityName = check.SecurityName;
                }
                else if (sec.Kind == Sdk.OverlapKind.RelateBlock || sec.Kind == Sdk.OverlapKind.TradeForm || sec.Kind == Sdk.OverlapKind.RelateIndex)
                {
                    sec.SecurityString = string.Empty;
                }
            }
        }


        public void Clear()
        {
            this.dataPanel.Children.Clear();
            this.diyItemPanleList.Clear();
        }
    }
}
