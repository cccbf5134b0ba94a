using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.CompositeControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows.Automation;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.Common;
using System.Collections.Concurrent;
using Weldalio.Api.Quotes;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Interface;
using System.Windows.Input.Manipulations;
using Weldalio.DataVisualization;
using System.Windows.Threading;
using Weldalio.Sdk.Tip;
using Weldalio.Common;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart group's constructor: it builds the parts that the other partials' fields name and
    /// CreateDefaultLayout lays out (as the older chart_group_Widget's field initializers do), then hooks the group's handlers of the "token" region
    /// (ChartGroupWidget.Statistic) and the keyboard and wheel (ChartGroupWidget.Input).
    /// </summary>
    public partial class ChartGroupWidget
    {
        public ChartGroupWidget(ViewableModule parent_module) : base(parent_module)
        {
            root_grid = new Grid();
            summary_box = new float_box();
            longPositionBox = new PosShowBox() { IsHitTestVisible = false };
            shortPositionBox = new PosShowBox() { IsHitTestVisible = false };
            restingBoxList = new List<PosShowBox>();
            stopBoxList = new List<PosShowBox>();
            title_dock_panel = new DockPanel() { Margin = new Thickness(8, 0, 0, 0) };
            title_ma_panel = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0) };
            title_dock_over_lap = new Grid();
            title_maintitle_panel = new DockPanel();
            grid_mask = new chart_grid_mask();
            r_k_name_lab = new Label() { Padding = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };
            security_name_lab = new Label() { Margin = new Thickness(12, 0, 0, 0), Padding = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };
            conv = new BrushConverter();
            con = new BrushConverter();
            toggle_panel = new ScalableDockPanel() { LastChildFill = false, Margin = new Thickness(3) };
            root_panel = new DockPanel() { LastChildFill = true };
            chart_grid = new Grid();
            parent_chart_grid = new Grid();
            danmaku_panel = new DockPanel();
            averige_item = new MenuItem();
            hide_averige_item = new MenuItem();
            danmmaku_button = new CapsuleSwitch();
            list_toggle = new List<IconToggleButton>();
            list_all_main_toggle_btn = new List<IconToggleButton>();
            list_all_not_main_toggle_btn = new List<IconToggleButton>();
            indicatorFunctionKeys = new List<string>();
            m_tip_text_block = new TextBlock();
            m_tip_popup = new Popup() { Child = m_tip_text_block };
            m_tip_timer = new DispatcherTimer();
            m_tip_timer.Tick += tip_timer_tick;
            _positionAction = MovePositionLine;
            _restingAction = MoveRestingLine;
            _sdtopAction = MoveStopLine;

            this.Content = CreateDefaultLayout();
            releted_type = security_releted_type.absolute;
            r_k_name_lab.SetFontSizeKey(FontKeys.Smallest);
            security_name_lab.SetFontSizeKey(FontKeys.Smallest);
            chart_grid.MouseMove += on_mouse_move;
            this.Loaded += chart_group_loaded;
            this.PreviewMouseWheel += chart_group_mouse_wheel;
            this.MouseDown += chart_group_mouse_down;
            this.MouseLeftButtonDown += chart_group_show_cross_line;
            this.KeyDown += on_key_down;
            this.MouseEnter += history_trend_goto_quotation;
            summary_box.MouseEnter += summary_box_mouse_enter;
        }
    }
}
