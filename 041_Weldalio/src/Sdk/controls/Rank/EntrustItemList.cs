/*
 * Shows a WPF list of the user's queued orders, one row per EntrustInfoDto. Each row has a
 * checkbox labelled with the order count and tagged with the order Id, plus a label with the rank
 * text. Setting Items first merges checkbox state from the previous list, then rebuilds every row.
 * Clicking a checkbox writes its state back to the matching item before EntrustItemClick is
 * raised. IsChanged records whether the latest Items set changed the set of orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.controls.Rank
{
    public class EntrustItemList : Border
    {
        /// <summary>
        /// Raised after the clicked item's IsChecked has been updated, so handlers see the new
        /// state in Items.
        /// </summary>
        public EntrustItemList.EntrustItemClickHandler EntrustItemClick { get; set; }
        /// <summary>
        /// The Border's only child, set in the constructor. Reload empties it and refills it on
        /// every Items set.
        /// </summary>
        StackPanel mainPanel = new StackPanel();
        public bool IsChanged { get; set; } = false;

        public List<EntrustInfoDto> Items
        {
            get { return _items; }
            set
            {
                // RefreshItems has to run while _items still holds the old list, because it reads
                // the old check states. The new list object itself becomes _items.
                _items = RefreshItems(value);
                Reload();
            }
        }

        /// <summary>
        /// Rebuilds all rows from scratch. Each new checkbox gets its own Click handler, and the
        /// old checkboxes are dropped with mainPanel's children.
        /// </summary>
        public void Reload()
        {
            mainPanel.Children.Clear();

            _items.ForEach(p =>
            {
                var tradePanel = new DockPanel() { Margin = new Thickness(0, 2, 0, 2) };
                var item = p.Id;
                var entrustItem = new CheckBox()
                {
                    Content = "委托中：" + p.EntrustCount,
                    Tag = item,
                    IsChecked = p.IsChecked,
                };
                var labItem = new Label()
                {
                    Content = p.RankInfo,
                    Padding = new Thickness(0, -1, 0, 0),
                };
                tradePanel.AddChild(labItem, Dock.Right);
                tradePanel.AddChild(entrustItem, Dock.Left);
                mainPanel.Children.Add(tradePanel);
                entrustItem.Click += EntrustClick;
            });
        }

        List<EntrustInfoDto> _items = new List<EntrustInfoDto>();

        public EntrustItemList()
        {
            this.SetBorderBrushKey(BrushKeys.L2);
            this.Margin = new Thickness(10, 0, 10, 0);
            this.Padding = new Thickness(0, 4, 0, 0);
            this.Child = mainPanel;
        }

        /// <summary>
        /// A checkbox without a Tag is ignored. Otherwise the Tag's string is matched against item
        /// Ids to store the new check state.
        /// </summary>
        void EntrustClick(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox.Tag == null)
            {
                return;
            }
            var id = checkbox.Tag?.ToString();
            if (id != null)
            {
                var t = _items.FirstOrDefault(p => p.Id == id);
                t.IsChecked = checkbox.IsChecked == true;
            }
            EntrustItemClick?.Invoke(checkbox);
        }

        /// <summary>
        /// For an Id in both lists, the new item is checked if its EntrustCount changed and keeps
        /// the old check state otherwise. New Ids keep their own IsChecked. For example, old {A,B}
        /// and new {A,C} have equal counts, but B is missing from the new list, so IsChanged is
        /// true. Old {A,B} and new {B,A} give false.
        /// </summary>
        List<EntrustInfoDto> RefreshItems(List<EntrustInfoDto> infoList)
        {
            foreach (var info in infoList)
            {
                if (_items.Exists(p =>
                {
                    return p.Id == info.Id;
                }))
                {
                    var t = _items.FirstOrDefault(p => p.Id == info.Id);
                    if (t.EntrustCount != info.EntrustCount)
                    {
                        info.IsChecked = true;
                    }
                    else
                    {
                        info.IsChecked = t.IsChecked;
                    }
                }
            }

            if (_items.Count != infoList.Count)
            {
                this.IsChanged = true;
            }
            else
            {
                IsChanged = _items.Select(p => p.Id).Except(infoList.Select(p => p.Id)).Any();
            }

            return infoList;
        }


        /// <summary>
        /// Receives the clicked CheckBox, whose Tag holds the order Id.
        /// </summary>
        public delegate void EntrustItemClickHandler(CheckBox sender);
    }
}
