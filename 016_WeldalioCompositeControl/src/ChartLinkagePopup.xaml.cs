/*
 * Edits the chart linkage settings in ChartConfigManager.ChartShowConfig.ChartLinkage through a
 * popup of checkboxes and range radio buttons. Each time the popup opens, the handlers are
 * detached and the controls are loaded from the stored settings. Rows are then shown or hidden
 * according to the group type, and the handlers are attached again. After that, a checkbox click
 * writes its flag back and, when switched on, reports an action through BratenorControl. A radio
 * selection writes the link range that belongs to the quotation page or the custom page type.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using Weldalio.Interface;
using ChartGroupBusType = Weldalio.DataVisualization.Interface.ChartGroupBusType;
using Weldalio.Bratenor;
using PageNames = Weldalio.Context.Misc.PageNames;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartLinkagePopup.xaml 的交互逻辑
    /// </summary>
    public partial class ChartLinkagePopup : Popup
    {

        /// <summary>
        /// Group type that decides which rows are visible and which range field the radio handlers
        /// write; it is read on every open and inside each radio handler.
        /// </summary>
        private ChartGroupBusType _chartGroupType;
        /// <summary>
        /// Opened is hooked only once here, and all loading happens in its handler, so every open
        /// shows settings changed elsewhere since the last open.
        /// </summary>
        public ChartLinkagePopup(ChartGroupBusType chartGroupType)
        {
            InitializeComponent();
            _chartGroupType = chartGroupType;
            this.Opened += ChartLinkagePopup_Opened;
        }
        
        /// <summary>
        /// Only stores the value, so visibility and radio selection catch up on the next Opened;
        /// the radio handlers, however, use the new type at once.
        /// </summary>
        public void SetChartGroupType(ChartGroupBusType chartGroupType)
        {
            _chartGroupType = chartGroupType;
        }


        void ChartLinkagePopup_Opened(object sender, EventArgs e)
        {
            // Detaching first keeps the radio IsChecked assignments below from running the Checked
            // handlers and writing back to the config during loading, and it stops SubChecked from
            // adding a second copy of each handler.
            UnSubChecked();
            // The five checkbox states are copied as they are for every group type; only row
            // visibility differs by type.
            chkCrossLine.IsChecked = ChartConfigManager.ChartShowConfig.ChartLinkage.IsCrossLineLink;
            chkTime.IsChecked = ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeLink;
            chkPeriod.IsChecked = ChartConfigManager.ChartShowConfig.ChartLinkage.IsPeriodLink;
            chkSecurity.IsChecked = ChartConfigManager.ChartShowConfig.ChartLinkage.IsSecurityLink;
            chkTimeRange.IsChecked = ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeRangeLink;
            //组

            if (_chartGroupType == ChartGroupBusType.ElementaryCombination) // 元素组合
            {
                // Element combination hides the range picker and every row named in these
                // branches, the cross line row included; rows not named here keep whatever
                // visibility they already have.
                dcpRangeName.Visibility = Visibility.Collapsed;
                brdWhole.Visibility = Visibility.Collapsed;
                brdCurrentWindow.Visibility = Visibility.Collapsed;
                brdCurrentGroup.Visibility = Visibility.Collapsed;
                brdPeriod.Visibility = Visibility.Collapsed;
                brdSecurity.Visibility = Visibility.Collapsed;
                brdCrossLine.Visibility = Visibility.Collapsed;
            }
            else if (_chartGroupType == ChartGroupBusType.WindowLogicGroup) // 窗口逻辑组
            {
                // Window logic group matches the element combination case except that the cross
                // line row stays visible.
                dcpRangeName.Visibility = Visibility.Collapsed;
                brdWhole.Visibility = Visibility.Collapsed;
                brdCurrentWindow.Visibility = Visibility.Collapsed;
                brdCurrentGroup.Visibility = Visibility.Collapsed;
                brdPeriod.Visibility = Visibility.Collapsed;
                brdSecurity.Visibility = Visibility.Collapsed;
                brdCrossLine.Visibility = Visibility.Visible;
            }
            else if (_chartGroupType == ChartGroupBusType.QuotationPage) //行情页面
            {
                // Quotation page shows the range picker with the whole and current window choices
                // but hides the current group choice.
                dcpRangeName.Visibility = Visibility.Visible;
                brdWhole.Visibility = Visibility.Visible;
                brdCurrentWindow.Visibility = Visibility.Visible;
                brdCurrentGroup.Visibility = Visibility.Collapsed;
                brdPeriod.Visibility = Visibility.Visible;
                brdSecurity.Visibility = Visibility.Visible;
                brdCrossLine.Visibility = Visibility.Visible;
            }
            else if (_chartGroupType == ChartGroupBusType.DiyPage) // 自定义页面
            {
                // Custom page is the only type that shows every row, including the current group
                // choice.
                dcpRangeName.Visibility = Visibility.Visible;
                brdWhole.Visibility = Visibility.Visible;
                brdCurrentWindow.Visibility = Visibility.Visible;
                brdCurrentGroup.Visibility = Visibility.Visible;
                brdPeriod.Visibility = Visibility.Visible;
                brdSecurity.Visibility = Visibility.Visible;
                brdCrossLine.Visibility = Visibility.Visible;
            }
            // A radio button is selected only for these two types; any other type leaves the
            // radios as they were. On a quotation page a stored 2 checks whole and any other value
            // checks current window, so a stored 0, for example, shows current window.
            if (_chartGroupType == ChartGroupBusType.QuotationPage) // 行情
            {
                if (ChartConfigManager.ChartShowConfig.ChartLinkage.QuotationPageLinkRange == 2) //整体
                {
                    rbtWhole.IsChecked = true;
                }
                else
                {
                    rbtCurrentWindow.IsChecked = true;
                }
            }
            else if (_chartGroupType == ChartGroupBusType.DiyPage) // 自定义页面
            {
                // Custom page uses three values: 2 checks whole and 1 checks current window; 0,
                // which the group handler writes, or any other value checks current group.
                if (ChartConfigManager.ChartShowConfig.ChartLinkage.DiyPageLinkRange == 2)//整体
                {
                    rbtWhole.IsChecked = true;
                }
                else if (ChartConfigManager.ChartShowConfig.ChartLinkage.DiyPageLinkRange == 1)//窗口
                {
                    rbtCurrentWindow.IsChecked = true;
                }
                else
                {
                    rbtCurrentGroup.IsChecked = true;
                }
            }
            // Handlers are attached only after every control holds its stored value, so from here
            // on only user changes write to the config.
            SubChecked();
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so this also works on the first
        /// open before SubChecked has run.
        /// </summary>
        private void UnSubChecked()
        {
            this.chkCrossLine.Click -= ChkCrossLine_Click;
            this.chkTime.Click -= ChkTime_Click;
            this.chkPeriod.Click -= ChkPeriod_Click;
            this.chkSecurity.Click -= ChkSecurity_Click;
            this.chkTimeRange.Click -= ChkTimeRange_Click;
            this.rbtCurrentGroup.Checked -= RbtCurrentGroup_Checked;
            this.rbtCurrentWindow.Checked -= RbtCurrentWindow_Checked;
            this.rbtWhole.Checked -= RbtWhole_Checked;
     
        }

        /// <summary>
        /// The radio Checked handlers are added here and removed in UnSubChecked, like the Click
        /// handlers. Each open therefore keeps a single copy, and one selection runs its handler
        /// once. The writes are idempotent, so the stored value is unaffected.
        /// </summary>
        private void SubChecked()
        {
            this.chkCrossLine.Click += ChkCrossLine_Click;
            this.chkTime.Click += ChkTime_Click;
            this.chkPeriod.Click += ChkPeriod_Click;
            this.chkSecurity.Click += ChkSecurity_Click;
            this.chkTimeRange.Click += ChkTimeRange_Click;
            this.rbtCurrentGroup.Checked += RbtCurrentGroup_Checked;
            this.rbtCurrentWindow.Checked += RbtCurrentWindow_Checked;
            this.rbtWhole.Checked += RbtWhole_Checked;
        }

        /// <summary>
        /// Writes 0 only for the custom page type; for other types the button is hidden and nothing
        /// is written. The opener maps 0 back to this button.
        /// </summary>
        private void RbtCurrentGroup_Checked(object sender, RoutedEventArgs e)
        {
            if (_chartGroupType == ChartGroupBusType.DiyPage)
            {
                ChartConfigManager.ChartShowConfig.ChartLinkage.DiyPageLinkRange = 0;
            }
        }

        /// <summary>
        /// Quotation page stores the enum value cast to int; custom page stores 1, which the opener
        /// maps back to current window.
        /// </summary>
        private void RbtCurrentWindow_Checked(object sender, RoutedEventArgs e)
        {
            if (_chartGroupType == ChartGroupBusType.QuotationPage)
            {
                ChartConfigManager.ChartShowConfig.ChartLinkage.QuotationPageLinkRange = (int)ChartLinkageRangeEum.CurrentWnd;
            }
            else if (_chartGroupType == ChartGroupBusType.DiyPage)
            {
                ChartConfigManager.ChartShowConfig.ChartLinkage.DiyPageLinkRange = 1;
            }
        }

        /// <summary>
        /// Custom page stores 2, and the opener checks this button when the stored range is 2 for
        /// either page type.
        /// </summary>
        private void RbtWhole_Checked(object sender, RoutedEventArgs e)
        {
            if (_chartGroupType == ChartGroupBusType.QuotationPage)
            {
                ChartConfigManager.ChartShowConfig.ChartLinkage.QuotationPageLinkRange = (int)ChartLinkageRangeEum.Whole;
            }
            else if (_chartGroupType == ChartGroupBusType.DiyPage)
            {
                ChartConfigManager.ChartShowConfig.ChartLinkage.DiyPageLinkRange = 2;
            }
        }

        /// <summary>
        /// Copies the checkbox state into the flag; only turning a box on reports the action, while
        /// turning it off writes false with no report. The next four handlers follow the same
        /// pattern and differ only in the flag and the last label string.
        /// </summary>
        private void ChkCrossLine_Click(object sender, RoutedEventArgs e)
        {
            ChartConfigManager.ChartShowConfig.ChartLinkage.IsCrossLineLink = chkCrossLine.IsChecked.Value;
            if(chkCrossLine.IsChecked.Value)
            {
                BratenorControl.SendActionAnywhere(24959, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.None, null, "图表联动", "十字线");
            }
        }

        private void ChkTime_Click(object sender, RoutedEventArgs e)
        {
            // Time link flag; the report is sent only when the box is turned on.
            ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeLink = chkTime.IsChecked.Value;
            if (chkTime.IsChecked.Value)
            {
                BratenorControl.SendActionAnywhere(24959, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.None, null, "图表联动", "时间");
            }
        }

        private void ChkPeriod_Click(object sender, RoutedEventArgs e)
        {
            // Period link flag; the report is sent only when the box is turned on.
            ChartConfigManager.ChartShowConfig.ChartLinkage.IsPeriodLink = chkPeriod.IsChecked.Value;
            if (chkPeriod.IsChecked.Value)
            {
                BratenorControl.SendActionAnywhere(24959, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.None, null, "图表联动", "周期");
            }
        }

        private void ChkSecurity_Click(object sender, RoutedEventArgs e)
        {
            // Security link flag; the report is sent only when the box is turned on.
            ChartConfigManager.ChartShowConfig.ChartLinkage.IsSecurityLink = chkSecurity.IsChecked.Value;
            if (chkSecurity.IsChecked.Value)
            {
                BratenorControl.SendActionAnywhere(24959, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.None, null, "图表联动", "代码");
            }
        }

        private void ChkTimeRange_Click(object sender, RoutedEventArgs e)
        {
            // Time range link flag; the report is sent only when the box is turned on.
            ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeRangeLink = chkTimeRange.IsChecked.Value;
            if (chkTimeRange.IsChecked.Value)
            {
                BratenorControl.SendActionAnywhere(24959, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.None, null, "图表联动", "时间轴");
            }
        }
    }
}
