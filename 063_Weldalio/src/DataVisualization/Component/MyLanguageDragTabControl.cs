/*
 * A TabControl that hosts draggable tab headers in a MyLanguageDragTabPanel, which OnApplyTemplate
 * finds by template part name. The room left for the tabs is the control width minus the natural
 * widths of optional left and right setting content. That value is stored on the panel and used
 * whenever the panel is re-measured: on resize, on item changes, or on a ReArrangePanel call.
 * Every handler does nothing until the template has been applied, because the panel reference is
 * null before then.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class MyLanguageDragTabControl : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// Copied into the template's right-hand UserControl only in OnApplyTemplate, so it must be
        /// set before the template is applied.
        /// </summary>
        public System.Windows.FrameworkElement RightSettingContent
        {
            get;
            set;
        }

        /// <summary>
        /// Copied into the template's left-hand UserControl only in OnApplyTemplate, so it must be
        /// set before the template is applied.
        /// </summary>
        public System.Windows.FrameworkElement LeftSettingCtrlContent
        {
            get;
            set;
        }

        public bool IsEnableAnimation
        {
            get
            {
                return (bool)GetValue(IsEnableAnimationProperty);
            }
            set
            {
                SetValue(IsEnableAnimationProperty, value);
            }
        }

        public bool IsDraggable
        {
            get
            {
                return (bool)GetValue(IsDraggableProperty);
            }
            set
            {
                SetValue(IsDraggableProperty, value);
            }
        }

        public double TabItemMaxWidth
        {
            get
            {
                return (double)GetValue(TabItemMaxWidthProperty);
            }
            set
            {
                SetValue(TabItemMaxWidthProperty, value);
            }
        }

        public double TabItemMinWidth
        {
            get
            {
                return (double)GetValue(TabItemMinWidthProperty);
            }
            set
            {
                SetValue(TabItemMinWidthProperty, value);
            }
        }

        public double TabItemWidth
        {
            get
            {
                return (double)GetValue(TabItemWidthProperty);
            }
            set
            {
                SetValue(TabItemWidthProperty, value);
            }
        }

        public double TabItemHeight
        {
            get
            {
                return (double)GetValue(TabItemHeightProperty);
            }
            set
            {
                SetValue(TabItemHeightProperty, value);
            }
        }

        /// <summary>
        /// None of these registrations supplies metadata, so the bools default to false and the
        /// doubles to 0.
        /// </summary>
        public static readonly DependencyProperty IsEnableAnimationProperty = DependencyProperty.Register("IsEnableAnimation", typeof(bool), typeof(MyLanguageDragTabControl));

        public static readonly DependencyProperty IsDraggableProperty = DependencyProperty.Register("IsDraggable", typeof(bool), typeof(MyLanguageDragTabControl));

        public static readonly DependencyProperty TabItemMaxWidthProperty = DependencyProperty.Register("TabItemMaxWidth", typeof(double), typeof(MyLanguageDragTabControl));

        public static readonly DependencyProperty TabItemMinWidthProperty = DependencyProperty.Register("TabItemMinWidth", typeof(double), typeof(MyLanguageDragTabControl));

        public static readonly DependencyProperty TabItemWidthProperty = DependencyProperty.Register("TabItemWidth", typeof(double), typeof(MyLanguageDragTabControl));

        public static readonly DependencyProperty TabItemHeightProperty = DependencyProperty.Register("TabItemHeight", typeof(double), typeof(MyLanguageDragTabControl));

        private const string HeaderPanelKey = "PART_HeaderPanel";

        /// <summary>
        /// Stays null until OnApplyTemplate finds a MyLanguageDragTabPanel named by HeaderPanelKey;
        /// every method tests it before use.
        /// </summary>
        public MyLanguageDragTabPanel _headerPanel;

        /// <summary>
        /// When true, the next OnItemsChanged skips its reordering and re-measure. That call then
        /// clears the flag, so one set suppresses exactly one notification.
        /// </summary>
        internal bool IsInternalAction;

        public MyLanguageDragTabControl()
        {
            this.SizeChanged += OnTabControlSizeChanged;
        }

        /// <summary>
        /// Computes the width left for tabs and re-measures the header panel with it. For example,
        /// ActualWidth 800, right content 120 and left content 80 give remain 600.
        /// </summary>
        protected virtual void OnTabControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this._headerPanel != null)
            {
                double remain = this.ActualWidth;

                if (this.RightSettingContent != null)
                {
                    // Measuring with infinite space yields each side's natural width rather than a
                    // width clipped by the current layout.
                    RightSettingContent.Measure(new Size(double.PositiveInfinity,double.PositiveInfinity));
                    double right = this.RightSettingContent.DesiredSize.Width;
                    // Clamped at 0, so side content wider than the control leaves the tabs no room
                    // instead of a negative width.
                    remain = Math.Max(0, remain - right);
                }
                if (this.LeftSettingCtrlContent != null)
                {
                    LeftSettingCtrlContent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    double left = this.LeftSettingCtrlContent.DesiredSize.Width;
                    remain = Math.Max(0, remain - left);
                }

                this._headerPanel.ActualRemainForLayout = remain;
                // The height comes from TabItemHeight, which is 0 unless it has been set.
                var size = new Size(remain, this.TabItemHeight);
                this._headerPanel.ForceMeasure(size);
            }
        }

        /// <summary>
        /// Keeps tab order consistent after the item list changes and lays the header panel out
        /// again using the last computed remaining width.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (this._headerPanel == null || this.IsInternalAction)
            {
                // Clearing the flag even when the panel is missing stops a stale flag from
                // swallowing a later notification.
                this.IsInternalAction = false;
                return;
            }
            //添加后需要以新加的item作为基准
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // The Cast assumes every header child is a MyLanguageDragTabItem, which
                // GetContainerForItemOverride supplies for non-TabItem items.
                var elements = this._headerPanel.Children.Cast<MyLanguageDragTabItem>().OrderBy(r => r.CurrentIndex).ToList();
                // Matches either the container itself or a container whose DataContext is the
                // added data object, so both direct TabItems and bound data are found.
                var newItem = elements.Find(r => e.NewItems.Contains(r) || e.NewItems.Contains(r.DataContext));
                elements.Remove(newItem);
                // Renumbers the remaining tabs 0..n-2 in their current order. For example, with
                // three existing tabs plus one new, the others become 0, 1, 2 and the new tab
                // becomes 3.
                elements.ForEach(r => r.CurrentIndex = elements.IndexOf(r));
                newItem.IsSelected = true;
                newItem.CurrentIndex = this._headerPanel.Children.Count - 1;
            }

            this._headerPanel.ForceMeasure(new Size(this._headerPanel.ActualRemainForLayout, this._headerPanel.ActualHeight));

            this.IsInternalAction = false;
        }



        /// <summary>
        /// Looks up the header panel and hands the side content to the two named UserControl parts.
        /// Parts that are missing or of another type are skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._headerPanel = this.Template.FindName(HeaderPanelKey, this) as MyLanguageDragTabPanel;


            if ((this.GetTemplateChild("BattleHeaderRightControl") as System.Windows.Controls.UserControl) is System.Windows.Controls.UserControl rightSetting)
            {
                rightSetting.Content = this.RightSettingContent;
            }
            if ((this.GetTemplateChild("BattleHeaderLeftControl") as System.Windows.Controls.UserControl) is System.Windows.Controls.UserControl leftSetting)
            {
                leftSetting.Content = this.LeftSettingCtrlContent;
            }
        }


        /// <summary>
        /// Items that are not already TabItems are wrapped in the draggable tab type, which the
        /// rest of this class and the panel expect.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MyLanguageDragTabItem();
        }

        /// <summary>
        /// Lets callers force a fresh layout with the last stored remaining width. It returns
        /// quietly before the template is applied.
        /// </summary>
        public void ReArrangePanel()
        {
            if (this._headerPanel == null)
            {
                return;
            }

            this._headerPanel.ForceMeasure(new Size(this._headerPanel.ActualRemainForLayout, this._headerPanel.ActualHeight));
        }

    }
}
