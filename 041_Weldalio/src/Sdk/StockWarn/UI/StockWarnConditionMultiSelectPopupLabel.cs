/*
 * Provides a multi-select field: a bordered row shows the checked options joined by commas, and a
 * click on it toggles a popup holding one checkbox per option. The checked set is read from the
 * checkboxes on every access rather than stored. The caption is refreshed on construction and
 * whenever the popup closes, after which MultiSelectPopupClosed is raised so owners can read
 * AlreadySetIndexValueList. Hover handlers switch the popup's StaysOpen flag and the border
 * highlight, and the popup's Opened and Closed handlers swap the two arrow glyphs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk.StockWarn.UI
{
    /// <summary>
    /// 多选下拉控件：标签显示 + 弹窗内含复选框集合 + 监控弹窗开闭状态
    /// </summary>
    public class StockWarnConditionMultiSelectPopupLabel : UserControl
    {
        #region 属性

        private readonly TextBlock indexValueLabel;

        /// <summary>下拉图标(收起态)</summary>
        private readonly Label showDrop;
        /// <summary>下拉图标(展开态)</summary>
        private readonly Label hideDrop;

        private readonly Popup popup;

        /// <summary>
        /// Backing list reused by AlreadySetIndexValueList; it is never replaced, only cleared and
        /// refilled.
        /// </summary>
        private readonly List<string> alreadySetIndexValueList;

        /// <summary>
        /// 多选框集合
        /// </summary>
        public List<StockWarnCheckBox> CheckBoxList { get; set; }

        /// <summary>
        /// 当前已勾选的指标Id集合
        /// </summary>
        public List<string> AlreadySetIndexValueList
        {
            get
            {
                // The same list instance is cleared and refilled on every read, so a reference
                // kept by a caller changes on the next read; copy it to keep a snapshot. Order
                // follows CheckBoxList, e.g. options A, B, C with A and C checked give [A, C].
                this.alreadySetIndexValueList.Clear();
                foreach (var item in CheckBoxList)
                {
                    if (item.IsChecked == true)
                    {
                        this.alreadySetIndexValueList.Add(item.Tag.ToString());
                    }

                }
                return this.alreadySetIndexValueList;
            }
        }


        #endregion

        /// <summary>
        /// 一个选项一个复选框(选项文本即其Id); the label shows the checked ones and opens the popup on a
        /// click; the popup closes when the pointer presses outside it.
        /// </summary>
        public StockWarnConditionMultiSelectPopupLabel(IEnumerable<string> options)
        {
            this.alreadySetIndexValueList = new List<string>();
            this.CheckBoxList = new List<StockWarnCheckBox>();
            this.indexValueLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis };
            this.showDrop = new Label { Content = "\u25BE", VerticalAlignment = VerticalAlignment.Center };
            this.hideDrop = new Label { Content = "\u25B4", VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };

            var list = new StackPanel { Margin = new Thickness(6) };
            // A null options sequence yields an empty popup; each checkbox's Tag holds its option
            // text, which is what AlreadySetIndexValueList returns.
            foreach (var option in options ?? Enumerable.Empty<string>())
            {
                var box = new StockWarnCheckBox { Content = option, Tag = option, Margin = new Thickness(0, 2, 0, 2) };
                this.CheckBoxList.Add(box);
                list.Children.Add(box);
            }
            var listBorder = new Border { Child = list, BorderThickness = new Thickness(1) };
            listBorder.SetResourceReference(Border.BackgroundProperty, "Brush.F2");
            listBorder.SetResourceReference(Border.BorderBrushProperty, "Brush.L2");
            // StaysOpen false lets a press outside the popup close it, and the border colours
            // follow theme resources through SetResourceReference.
            this.popup = new Popup { Child = listBorder, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false, AllowsTransparency = true };
            this.popup.Opened += PopupOpened;
            this.popup.Closed += PopupClosed;

            var dock = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(this.showDrop, Dock.Right);
            DockPanel.SetDock(this.hideDrop, Dock.Right);
            dock.Children.Add(this.showDrop);
            dock.Children.Add(this.hideDrop);
            dock.Children.Add(this.indexValueLabel);
            this.Content = new Border { Child = dock, BorderThickness = new Thickness(1), Background = System.Windows.Media.Brushes.Transparent };
            this.BorderThickness = new Thickness(1);
            this.SetBorderBrushKey("Brush.L2");

            this.MouseEnter += MultiSelectPopupLabelMouseEnter;
            this.MouseLeave += MultiSelectPopupLabelMouseLeave;
            this.MouseLeftButtonDown += indexPopShowforMouseLeftButtonDown;
            UpdateIndexValueLabelText();
        }

        #region 事件

        public delegate void MultiSelectPopupClosedHandler();
        /// <summary>
        /// 弹窗关闭时抛出事件
        /// </summary>
        public event MultiSelectPopupClosedHandler MultiSelectPopupClosed;

        #endregion

        #region 私有方法
        private void MultiSelectPopupLabelMouseLeave(object sender, MouseEventArgs e)
        {
            // Once the pointer leaves the label, presses outside the popup close it again; the
            // border keeps its highlight while the popup is open and PopupClosed resets it.
            this.popup.StaysOpen = false;

            if (this.popup.IsOpen == false)
            {
                this.SetBorderBrushKey("Brush.L2");
            }
        }

        private void MultiSelectPopupLabelMouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is on the label the popup is not closed by outside presses, so a
            // press on the label is left to the toggle handler below.
            this.popup.StaysOpen = true;
            this.SetBorderBrushKey("Brush.L4");
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            this.hideDrop.Visibility = Visibility.Visible;
            this.showDrop.Visibility = Visibility.Collapsed;
        }

        /// <summary>刷新标题:已选项以逗号连接显示,无选择时显示提示文字</summary>
        public void UpdateIndexValueLabelText()
        {
            // Example: checked X and Y give "X,Y"; nothing checked gives an empty join, which is
            // replaced by the hint text in a dimmer colour.
            this.indexValueLabel.Text = string.Join(",", AlreadySetIndexValueList.ToArray());
            if (this.indexValueLabel.Text == string.Empty)
            {
                this.indexValueLabel.Text = "可多选";
                this.indexValueLabel.SetForegroundKey("Brush.C3");
            }
            else
            {
                this.indexValueLabel.SetForegroundKey("Brush.C2");
            }
        }

        private void PopupClosed(object sender, EventArgs e)
        {
            this.hideDrop.Visibility = Visibility.Collapsed;
            this.showDrop.Visibility = Visibility.Visible;
            // If the pointer is still over the label the hover highlight is kept; MouseLeave
            // resets it later.
            if (!this.IsMouseOver)
            {
                this.SetBorderBrushKey("Brush.L2");
            }
            UpdateIndexValueLabelText();
           
            // Raised after the caption update, so handlers already see the refreshed text and can
            // read the current checked set.
            this.MultiSelectPopupClosed?.Invoke();
        }

        #endregion

        private void indexPopShowforMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles, so a second click on the label closes an open popup.
            this.popup.IsOpen = !this.popup.IsOpen;
        }

        private void indexPopShowforPreviewMouseDoenOutSide(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.popup.IsOpen = false;

        }
    }

}
