/*
 * Shows a horizontal strip of indicator title containers with a count label and a fold toggle that
 * appear only when more than one container is present. Containers added through AddChild,
 * RemoveChild and ClearChildren are kept in step between the right-hand DockPanel, which lays them
 * out, and an observable list, whose change event refreshes the count and fold button. Folding
 * collapses every container after the first. The first time the list grows past one while a shared
 * singleton flag is unset, the change handler also sends a tracking action.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 所有指标标题列表控件
    /// </summary>
    public class AllIndicatorTitlePanel : StackPanel
    {
        /// <summary>
        /// Mirrors RightMainPanel's containers in the same order; index 0 is the container that
        /// folding leaves visible.
        /// </summary>
        ObservableCollection<IndicatorTitleContainer> IndicatorTitleContainers = new ObservableCollection<IndicatorTitleContainer>();
        /// <summary>
        /// 指标容器列表
        /// </summary>
        readonly DockPanel RightMainPanel = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            LastChildFill = false
        };


        TextBlock CountBlock;

        Label foldBtn;
        /// <summary>
        /// True while folded; AddChild reads it so that new containers join already collapsed.
        /// </summary>
        bool IsShrink = false;
        /// <summary>
        /// Number of leading containers that folding leaves visible.
        /// </summary>
        readonly int VisibleCount = 1;

        public AllIndicatorTitlePanel()
        {
            Orientation = Orientation.Horizontal;
            VerticalAlignment = System.Windows.VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;

            var iconDown = new WeldalioIcon("DrawingGroup.Down.Tinny", BrushKeys.C2, BrushKeys.C4)
            { IconStretch = Stretch.None };
            var iconUp = new WeldalioIcon("DrawingGroup.Up.Tinny", BrushKeys.C2, BrushKeys.C4)
            { IconStretch = Stretch.None };

            foldBtn = new Label
            {
                Content = iconUp,
                FontSize = Theme.Fonts.Smaller,
                FontWeight = FontWeights.Bold, 
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 2, 0, 0),
            };

            CountBlock = new TextBlock
            {
                FontSize = Theme.Fonts.Smaller,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(8, 2, 0, 0),
            };
            CountBlock.SetForegroundKey(BrushKeys.C1);

            Children.Add(CountBlock);
            Children.Add(foldBtn);
            // The order puts the count and fold button to the left of the containers.
            Children.Add(RightMainPanel);

            //监听集合变化
            IndicatorTitleContainers.CollectionChanged += IndicatorTitleContainers_CollectionChanged;

            foldBtn.MouseDown += (s, e) =>
            {
                // The toggle flips the state, swaps the arrow icon, re-applies visibility and then
                // reports the new state as a tracking action.
                IsShrink = !IsShrink;
                foldBtn.Content = IsShrink ? iconDown : iconUp;
                OnShrinkOperation();
                WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "图表", "K线", "指标叠加", IsShrink ? "收起" : "展开" });
            };
        }
        /// <summary>
        /// 收起/最大化操作
        /// </summary>
        private void OnShrinkOperation()
        {
            // Starts after the visible prefix, so with three containers folding collapses indices
            // 1 and 2 and leaves index 0 shown.
            for (int i = VisibleCount; i < IndicatorTitleContainers.Count; i++)
            {
                IndicatorTitleContainers[i].Visibility = IsShrink ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        /// <summary>
        /// 指标标题列表变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IndicatorTitleContainers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With zero or one container there is nothing to fold, so the count and fold button
            // are hidden.
            if (IndicatorTitleContainers.Count <= 1)
            {
                CountBlock.Visibility = Visibility.Collapsed;
                RightMainPanel.OpacityMask = null;
                foldBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                CountBlock.Visibility = Visibility.Visible;
                CountBlock.Text = IndicatorTitleContainers.Count.ToString();
                foldBtn.Visibility = Visibility.Visible;
                // The flag is set to true before sending, so later list changes in any panel skip
                // this send while the flag stays set.
                if (!Singleton<IndicatorParamterManager>.GetInstance().HasSendMainIndicatorBratenor)
                {
                    Singleton<IndicatorParamterManager>.GetInstance().HasSendMainIndicatorBratenor = !Singleton<IndicatorParamterManager>.GetInstance().HasSendMainIndicatorBratenor;
                    WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "图表", "k线", "指标叠加" });
                }
            }
        }
        /// <summary>
        /// 添加指标容器
        /// </summary>
        /// <param name="uIElement">指标容器</param>
        /// <param name="dock"></param>
        public void AddChild(IndicatorTitleContainer uIElement, Dock dock)
        {
            // Visibility is set before the Add because Add raises CollectionChanged; while folded,
            // only a container added to an empty list stays visible.
            uIElement.Visibility = IsShrink && IndicatorTitleContainers.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            RightMainPanel.Children.Add(uIElement);
            DockPanel.SetDock(uIElement, dock);
            IndicatorTitleContainers.Add(uIElement);
        }
        /// <summary>
        /// 移除指标容器
        /// </summary>
        /// <param name="uIElement"></param>
        public void RemoveChild(IndicatorTitleContainer uIElement)
        {
            RightMainPanel.Children.Remove(uIElement);
            IndicatorTitleContainers.Remove(uIElement);

            //防止移除元素后,最大化所有元素存在的问题
            if (IndicatorTitleContainers.Count > 0)
            {
                // After removing the first of A, B and C while folded, B moves to index 0 but is
                // still collapsed, so it is shown again here.
                IndicatorTitleContainers[0].Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 清除所有的指标容器
        /// </summary>
        public void ClearChildren()
        {
            // Clearing the list raises a reset, which leaves the count under two and hides the
            // count and fold button.
            RightMainPanel?.Children?.Clear();
            IndicatorTitleContainers?.Clear();
        }
    }
}
