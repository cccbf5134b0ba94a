/*
 * Builds a collapsible section: a header row with a toggle icon and a name label, above a panel of
 * item rows that starts collapsed. InitDataItems fills that panel from a dictionary of securities.
 * Each row is a DataItemPanel wrapped in a ListBoxItem and tagged with its Security. Hovering a
 * row recolours matching entries in an outside ListBox. A click on an item's image goes through
 * ClickImage to the public ClickHandler, together with the DYDPZZ and DYHYZZ items found in the
 * list. SetImage and SetSpecialIndex change the rows already built, so they only have an effect
 * after InitDataItems.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Brushes = System.Windows.Media.Brushes;

namespace Weldalio.DataVisualization.Component
{
    public class HeaderPanel : UserControl
    {
        /// <summary>
        /// detailimage is shown while the item panel is collapsed and downimage while it is open;
        /// DetailImgLable holds whichever applies.
        /// </summary>
        private WeldalioIcon detailimage;
        private WeldalioIcon downimage;
        /// <summary>
        /// Item panels in the order InitDataItems added them; ClickImage, SetImage and
        /// SetSpecialIndex walk this list and cast each Tag back to Security.
        /// </summary>
        List<DataItemPanel> DiyItemPanleList = null;
        /// <summary>
        /// Receives the sender, that item's IsMinsImge, and the DYDPZZ and DYHYZZ items of this
        /// section, either of which is null when the list has none.
        /// </summary>
        public Action<object, bool, DataItemPanel, DataItemPanel> ClickHandler = null;
        public Label HeaderNameBlock = null;
        /// <summary>
        /// Holds one ListBoxItem per data item; it starts collapsed, so until a toggle or expand
        /// only the header row shows.
        /// </summary>
        DockPanel DataPanel = null;
        private Label DetailImgLable = null;

        public HeaderPanel(string name)
        {
            detailimage = new WeldalioIcon("DrawingGroup.DiyRight");
            downimage = new WeldalioIcon("DrawingGroup.DiyDown");
            DiyItemPanleList = new List<DataItemPanel>();
            HeaderNameBlock = new Label();
            DataPanel = new DockPanel() { Visibility = System.Windows.Visibility.Collapsed };

            Focusable = false;
            detailimage.SizePattern = IconSizePattern.Size4;
            downimage.SizePattern = IconSizePattern.Size4;

            this.HeaderNameBlock.Content = name;
            this.HeaderNameBlock.SetForegroundKey(BrushKeys.C2);

            this.DetailImgLable = new Label() { Content = this.detailimage, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 3, 0) };
            var secheader = new DockPanel() { LastChildFill = false, Background = Brushes.Wheat };
            secheader.AddChild(this.DetailImgLable);
            secheader.AddChild(this.HeaderNameBlock);
            secheader.SetBackgroundKey(BrushKeys.F2);
            var datapanel = new DockPanel();
            datapanel.AddChild(secheader, Dock.Top);
            // Added last without a dock, so it takes the space left under the header in datapanel.
            datapanel.Children.Add(this.DataPanel);
            // Flips the panel's visibility, then reads it again to choose the icon: open shows
            // downimage, collapsed shows detailimage.
            this.DetailImgLable.PreviewMouseDown += (sender, e) =>
            {
                var b = this.DataPanel.Visibility == System.Windows.Visibility.Visible;
                this.DataPanel.Visibility = b ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                b = this.DataPanel.Visibility == System.Windows.Visibility.Visible;
                this.DetailImgLable.Content = b ? this.downimage : this.detailimage;
            };
            // Re-raises the same mouse event on the icon label, so clicking the name toggles the
            // panel exactly as clicking the icon does.
            this.HeaderNameBlock.PreviewMouseDown += (sender, e) =>
            {
                this.DetailImgLable.RaiseEvent(e);
            };
            this.Margin = new Thickness(3, 0, 0, 0);
            this.Content = datapanel;
        }

        /// <summary>
        /// Only opens; calling it on an open panel changes nothing, unlike the toggle handler.
        /// </summary>
        public void expand()
        {
            this.DataPanel.Visibility = System.Windows.Visibility.Visible;
            this.DetailImgLable.Content = this.downimage;
        }

        /// <summary>
        /// Clears the rows and the item list first, so each call replaces the earlier content
        /// instead of appending; cur_sec and listbox are captured by this call's hover handlers.
        /// </summary>
        public void InitDataItems(Dictionary<string, Security> dic, ListBox listbox, Security cur_sec)
        {
            this.DataPanel.Children.Clear();
            this.DiyItemPanleList.Clear();
            int row = 0;
            foreach (var key in dic)
            {
                DataItemPanel dataItem = new DataItemPanel(key.Key, this.ClickImage)
                {
                    MinHeight = 21,
                    Margin = new Thickness(15, 0, 0, 0),
                    Tag = key.Value
                };
                // The DockPanel ignores the Grid row; on-screen order comes from docking each new
                // ListBoxItem at the top after the ones before it, in dictionary order.
                Grid.SetRow(dataItem, row);
                var n = new ListBoxItem() { MinHeight = 21d, Content = dataItem, Padding = new Thickness(2, 0, 0, 0) };
                this.DataPanel.AddChild(n, Dock.Top);
                this.DiyItemPanleList.Add(dataItem);
                // For DYDPZZ and DYHYZZ items the compare target is the related security of
                // cur_sec; with no mapping the hover does nothing. Other items compare each row's
                // own security, so only the row of the hovered item is highlighted.
                dataItem.MouseEnter += (s1, e1) =>
                {
                    Security sec = Security.BadSecurity;
                    if (key.Value.Market == (Weldalio.Core.Market)"DYDPZZ" || key.Value.Market == (Weldalio.Core.Market)"DYHYZZ")
                    {
                        if (!trader_instance.instance.m_sec_to_relate_sec.TryGetValue(cur_sec, out sec))
                        {
                            return;
                        }
                    }
                    foreach (var it in listbox.Items)
                    {
                        var item = it as OverlappedControl.ResultListBoxItem;
                        if (item is not null)
                        {
                            // When sec holds a mapped related security the comparison does not
                            // depend on the row, so every row gets the same key: F4 if that
                            // security equals key.Value, F2 otherwise.
                            var cmp_sec = sec;
                            if(Security.IsNullOrBad(cmp_sec))
                            {
                                cmp_sec = item.security;
                            }
                            item.SetBackgroundKey(cmp_sec.CompareTo(key.Value) == 0 ? BrushKeys.F4 : BrushKeys.F2);
                        }
                    }
                };
                // Resets every list entry to F2, whatever the hover set.
                dataItem.MouseLeave += (s1, e1) =>
                {
                    foreach (var it in listbox.Items)
                    {
                        var item = it as OverlappedControl.ResultListBoxItem;
                        item.SetBackgroundKey(BrushKeys.F2);
                    }
                };
                row++;
            }
        }

        /// <summary>
        /// Does nothing when ClickHandler is null; otherwise it scans the whole list, and with
        /// several DYDPZZ or DYHYZZ items the last one found is passed.
        /// </summary>
        private void ClickImage(object sender, EventArgs e)
        {
            var item = sender as DataItemPanel;
            if (this.ClickHandler != null)
            {
                DataItemPanel sector_item = null;
                DataItemPanel relate_item = null;
                foreach (var it in this.DiyItemPanleList)
                {
                    Security sec = (Security)it.Tag;
                    if (sec.Market == (Weldalio.Core.Market)"DYDPZZ")
                    {
                        sector_item = it;
                        // A DYDPZZ item is never checked against DYHYZZ.
                        continue;
                    }
                    if (sec.Market == (Weldalio.Core.Market)"DYHYZZ")
                    {
                        relate_item = it;
                    }
                }
                ClickHandler.Invoke(sender, item.IsMinsImge, sector_item, relate_item);
            }
        }

        /// <summary>
        /// Marks each item whose Security is contained in ExitFields, using the list's default
        /// equality; all others are set to false.
        /// </summary>
        public void SetImage(List<Security> ExitFields)
        {
            foreach (var it in this.DiyItemPanleList)
            {
                Security sec = (Security)it.Tag;
                it.IsMinsImge = ExitFields.Contains(sec);
            }
        }

        /// <summary>
        /// Each row found is made visible first. Only when sec is one of the listed index markets
        /// are the DYDPZZ and DYHYZZ rows and the row equal to sec hidden. Example: sec in
        /// ShanghaiIndex hides those rows; any other market leaves all rows visible.
        /// </summary>
        public void SetSpecialIndex(Security sec)
        {
            foreach (var it in this.DiyItemPanleList)
            {
                var item = find_panel(it);
                if (item is not null)
                {
                    item.Visibility = System.Windows.Visibility.Visible;
                    if (sec.Market.IsOneOf(Weldalio.DataModel.Business.Markets.HongkongIndex, Weldalio.DataModel.Business.Markets.ShanghaiIndex, Weldalio.DataModel.Business.Markets.ShenzhenIndex, Weldalio.DataModel.Business.Markets.JalsavanIndex, Weldalio.DataModel.Business.Markets.UsaIndex, Weldalio.DataModel.Business.Markets.JalsavanTreeIndustry, Weldalio.DataModel.Business.Markets.USKI, Weldalio.DataModel.Business.Markets.UZKI))
                    {
                        var kind = (Security)it.Tag;
                        if (kind.Market == (Weldalio.Core.Market)"DYDPZZ" || kind.Market == (Weldalio.Core.Market)"DYHYZZ" || kind.CompareTo(sec) == 0)
                        {
                            item.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Linear search by reference on ListBoxItem.Content; returns null when the object is not a
        /// row of this section.
        /// </summary>
        public ListBoxItem find_panel(object obj)
        {
            foreach (var it in this.DataPanel.Children)
            {
                var item = it as ListBoxItem;
                if (item.Content == obj)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
