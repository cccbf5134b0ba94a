using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Weldalio.Common
{
    /// <summary>
    /// Process-wide holder for the three chart-line lock flags and the charts' shared drawing state: the
    /// drawing-tools widget and its window, the chart group of each quotation page, the overlay list and its
    /// window, the auction-area timer. Each lock flag is read lazily from personal_center and written back
    /// only when it changes.
    /// </summary>
    public class DrawLineTools_instance
    {
        /// <summary>
        /// The shared instance that callers read (get_instance returns the same one).
        /// </summary>
        public static DrawLineTools_instance instance = new DrawLineTools_instance();
        /// <summary>
        /// Null means "not yet read from settings"; the first get fills it. After that the cached
        /// value is used, so later edits made directly in personal_center are not seen.
        /// </summary>
        private bool? _lockWarningLine;
        private bool? _lockConditionLine;
        private bool? _lockStopLine;

        public DrawLineTools_instance() { }

        public static DrawLineTools_instance get_instance()
        {
            if (instance == null)
            {
                instance = new DrawLineTools_instance();
            }
            return instance;
        }

        public bool LockWarningLine
        {
            get
            {
                // Only the exact text "true" counts as locked; a missing key or any other text
                // reads as false.
                if (!_lockWarningLine.HasValue)
                {
                    _lockWarningLine = personal_center.instance.GetValue("function_set/draw_warn_line/lock") == "true" ? true : false;
                }
                return _lockWarningLine == true;
            }
            set
            {
                // Writes the setting only on a real change. A first set of false before any read
                // still writes, because null != false.
                if (_lockWarningLine != value)
                {
                    _lockWarningLine = value;
                    // Stored as lowercase "true"/"false" so the getter's exact "true" comparison
                    // matches.
                    personal_center.instance.SetValue("function_set/draw_warn_line/lock", value.ToString().ToLower());
                }

            }
        }

        public bool LockContitionLine
        {
            get
            {
                if (!_lockConditionLine.HasValue)
                {
                    _lockConditionLine = personal_center.instance.GetValue("function_set/draw_condition_line/lock") == "true" ? true : false;
                }
                return _lockConditionLine == true;
            }
            set
            {
                if (_lockConditionLine != value)
                {
                    _lockConditionLine = value;
                    personal_center.instance.SetValue("function_set/draw_condition_line/lock", value.ToString().ToLower());
                }

            }
        }

        /// <summary>
        /// Whether drawn warning lines are hidden on the charts (the chart menu toggles it, drawing a new
        /// warning line shows them again). Kept for the session only: no settings key is given for it.
        /// </summary>
        public bool HideWarningLine { get; set; }

        /// <summary>
        /// Whether drawn condition lines are hidden on the charts (the condition-line manager reads it, a
        /// new condition line shows them again); kept for the session, as HideWarningLine.
        /// </summary>
        public bool HideConditionLine { get; set; }

        /// <summary>
        /// The chart group widget of each quotation page, by page name (the pages register theirs); the
        /// drawing code works on the group of the current page.
        /// </summary>
        public Dictionary<string, Widget> dic_pagename_to_chartgroup_widget { get; } = new Dictionary<string, Widget>();

        /// <summary>
        /// The quotation page shown now (the quotation layout sets it as it switches pages).
        /// </summary>
        public string page_name { get; set; } = string.Empty;

        public string cur_page_name => page_name;

        /// <summary>
        /// Registers a page's chart group; a page made again replaces its earlier group.
        /// </summary>
        public void AddChartGroupToPageName(string page_name, Widget chart_group)
        {
            dic_pagename_to_chartgroup_widget[page_name] = chart_group;
        }

        /// <summary>
        /// The drawing-tools widget (WidgetKeys.DrawLineTools) that the charts' drawing buttons drive, and
        /// the window it shows in; is_has_set_drawline_window once the window was placed by its chart.
        /// </summary>
        public Widget draw_line_Widget { get; set; }

        public WeldalioWindow m_draw_line_tools_window { get; set; }

        public bool is_has_set_drawline_window { get; set; }

        public bool is_draw_line_window_show_by_user { get; set; }

        /// <summary>
        /// Makes the drawing-tools widget and its (hidden) window; a closed window is dropped, so the
        /// next call makes it again.
        /// </summary>
        public void init_draw_line_tools_window()
        {
            draw_line_Widget = ModuleHost.CreateWidget(WidgetKeys.DrawLineTools);
            var window = new WeldalioWindow(false, false, false, false, autoSizeToContent: true) { Content = draw_line_Widget, ShowInTaskbar = false };
            window.Closed += (sender, e) =>
            {
                m_draw_line_tools_window = null;
                is_has_set_drawline_window = false;
            };
            m_draw_line_tools_window = window;
        }

        /// <summary>
        /// The overlay-securities list of the charts (made by the first chart that overlays) and the window
        /// the chart group shows it in.
        /// </summary>
        public OverlappedControl m_overlap_control { get; set; }

        public WeldalioWindow m_overlap_window { get; set; }

        private DispatcherTimer _acution_timer;

        /// <summary>
        /// The timer the chart group starts while a chart shows the call-auction area; it ticks every 5
        /// seconds (the interval its older caller sets).
        /// </summary>
        public DispatcherTimer acution_timer => _acution_timer ??= new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };

        public bool LockStopLine
        {
            get
            {
                if (!_lockStopLine.HasValue)
                {
                    _lockStopLine = personal_center.instance.GetValue("function_set/draw_stop_line/lock") == "true" ? true : false;
                }
                return _lockStopLine == true;
            }
            set
            {
                if (_lockStopLine != value)
                {
                    _lockStopLine = value;
                    personal_center.instance.SetValue("function_set/draw_stop_line/lock", value.ToString().ToLower());
                }

            }
        }
    }
}
