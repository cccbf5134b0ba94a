using Weldalio.Sdk;
using System;

namespace Weldalio.Common
{
    /// <summary>
    /// Process-wide holder for the three chart-line lock flags. Each flag is read lazily from
    /// personal_center and written back only when it changes.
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
