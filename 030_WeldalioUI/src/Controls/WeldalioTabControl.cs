/*
 * Extends TabControl with template wiring: after the template loads, it hands host content to two
 * named UserControls, finds the header border part, and applies header and content visibility
 * flags that were set beforehand. Header visibility works by collapsing the header panel's height
 * to zero rather than toggling Visibility, and the stored flag is reapplied on each template load.
 * Items added through AddItem receive a minimum width, 80 by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    public class WeldalioTabControl : TabControl
    {
        public WeldalioTabItemStyles WeldalioTabItemStyle
        {
            get { return (WeldalioTabItemStyles)GetValue(WeldalioTabItemStyleProperty); }
            set { SetValue(WeldalioTabItemStyleProperty, value); }
        }

        /// <summary>
        /// Registered as an attached property but read through this instance wrapper; without a
        /// value it reports None.
        /// </summary>
        public static readonly DependencyProperty WeldalioTabItemStyleProperty =
    DependencyProperty.RegisterAttached(
        "WeldalioTabItemStyle",
        typeof(WeldalioTabItemStyles),
        typeof(WeldalioTabControl),
        new FrameworkPropertyMetadata(WeldalioTabItemStyles.None));





        /// <summary>
        /// LastChildFill is off so the last docked child keeps its own size instead of stretching
        /// over the rest.
        /// </summary>
        public DockPanel HeaderRightPanel { get; } = new DockPanel {LastChildFill = false};
        public DockPanel HeaderLeftPanel { get; } = new DockPanel {LastChildFill = false};
        private double _TabItemMinWidth = 80;


        #region Tab 边框隐藏


        protected bool _IsHeaderPanelVisible = true;




        #endregion


        #region Tabcontrol新增MininumWidth

        /// <summary>
        /// 强制更改TabItem的最小值为80
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(TabItem item)
        {
            // NaN switches the minimum off; with the default 80, each item added here gets
            // MinWidth 80. Items added straight to Items skip this.
            if (!double.IsNaN(_TabItemMinWidth)) item.MinWidth = _TabItemMinWidth;

            this.Items.Add(item);
        }


        public double TabItemMinWidth
        {
            get { return _TabItemMinWidth; }
            // Affects only items added afterwards; existing items keep the MinWidth they got.
            set { _TabItemMinWidth = value; }
        }



        #endregion




        public WeldalioTabControl()
        {
        }

        /// <summary>
        /// Overridden empty, so the base implementation does not run when keyboard focus enters or
        /// leaves.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both contents are plain properties read only here, so they must be set before the
            // template is applied; later assignments are not pushed into the template.
            if (LeftSettingCtrlContent != null)
            {
                if (GetTemplateChild("BattleHeaderLeftControl") is UserControl ctrl) ctrl.Content = LeftSettingCtrlContent;
            }

            if (RightSettingContent != null)
            {
                if (GetTemplateChild("BattleHeaderRightControl") is UserControl rightControl) rightControl.Content = RightSettingContent;
            }

            // Kept from the first template that has the part; a later template load does not
            // replace it.
            if (_headerBorder == null)
            {
                if (GetTemplateChild("PART_HeaderBorder") is Border border)
                {
                    _headerBorder = border;
                }
            }

            // Running the setter again pushes a hidden state, set before the template existed,
            // onto the new template's header part.
            if (!IsHeaderPanelVisible)
            {
                IsHeaderPanelVisible = false;
            }
            // Visibility defaults to Visible, so only an explicit Collapsed acts here; Hidden is
            // ignored.
            if (ContentBorderDefaultVisibility == Visibility.Collapsed)
            {
                if (GetTemplateChild("contentPanel") is Border contentBorder)
                {
                    contentBorder.Visibility = Visibility.Collapsed;
                }
            }

            // An explicit Collapsed hides the header through the same height-based hiding as
            // IsHeaderPanelVisible.
            if (HeaderBorderVisibility == Visibility.Collapsed)
            {
                IsHeaderPanelVisible = false;
            }
        }

        /// <summary>
        /// 获取或设置当前TabControl的HeaderBorder是否可见
        /// </summary>
        public bool IsHeaderPanelVisible
        {
            get { return _IsHeaderPanelVisible; }
            set
            {
                // The flag is stored first so OnApplyTemplate can reapply it; before a template
                // exists the lookup yields null and only the flag changes.
                _IsHeaderPanelVisible = value;
                if (GetTemplateChild("PART_HeaderBorder") is TabPanel tabPanel)
                {
                    // Height 0 hides the panel while keeping it in the tree; NaN restores
                    // automatic sizing.
                    if (!value)
                        tabPanel.Height = 0;
                    else
                        tabPanel.Height = double.NaN;
                }
            }
        }

        public FrameworkElement RightSettingContent
        {
            get; set;
        }


        public FrameworkElement LeftSettingCtrlContent { get; set; }

        public Border _headerBorder { get; set; }
        public Visibility HeaderBorderVisibility { get; set; }
        public Visibility ContentBorderDefaultVisibility { get; set; }


    }
}
