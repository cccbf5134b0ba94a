/*
 * Holds lock flags for drawn warning, condition and stop lines, each backed by a personal_center
 * setting. A flag is read from its setting on the first get and cached in a nullable field.
 * Setting a flag updates the cache and writes "true" or "false" back only when the value changes.
 * GetInstance hands out one shared instance, created on the first call.
 */
using Weldalio.Sdk;
using System;

namespace Weldalio.Common
{
    /// <summary>
    /// 画线工具
    /// </summary>
    public class DrawLineTools
    {
        private static DrawLineTools instance;

        /// <summary>
        /// Null means the flag has not been loaded yet, and the getters below treat it that way.
        /// </summary>
        private bool? _lockWarningLine;
        private bool? _lockConditionLine;
        private bool? _lockStopLine;

        public DrawLineTools() { }

        public static DrawLineTools GetInstance()
        {
            if (instance == null)
            {
                instance = new DrawLineTools();
            }
            return instance;
        }


        public bool LockWarningLine
        {
            get
            {
                if (!_lockWarningLine.HasValue)
                {
                    // Only the exact string "true" counts as locked; a missing or other value
                    // caches false.
                    _lockWarningLine = personal_center.instance.GetValue("function_set/draw_warn_line/lock") == "true";
                }
                return _lockWarningLine == true;
            }
            set
            {
                // Before the first read the field is null, so the first set always writes, even if
                // the stored value already matches.
                if (_lockWarningLine != value)
                {
                    _lockWarningLine = value;
                    // Lowercasing turns bool.ToString's "True"/"False" into the "true" that the
                    // getter compares against.
                    personal_center.instance.SetValue("function_set/draw_warn_line/lock", value.ToString().ToLower(), true);
                }
            }
        }

        public bool LockContitionLine
        {
            get
            {
                if (!_lockConditionLine.HasValue)
                {
                    _lockConditionLine = personal_center.instance.GetValue("function_set/draw_condition_line/lock") == "true";
                }
                return _lockConditionLine == true;
            }
            set
            {
                if (_lockConditionLine != value)
                {
                    _lockConditionLine = value;
                    personal_center.instance.SetValue("function_set/draw_condition_line/lock", value.ToString().ToLower(), true);
                }
            }
        }
        public bool LockStopLine
        {
            get
            {
                if (!_lockStopLine.HasValue)
                {
                    _lockStopLine = personal_center.instance.GetValue("function_set/draw_stop_line/lock") == "true";
                }
                return _lockStopLine == true;
            }
            set
            {
                if (_lockStopLine != value)
                {
                    _lockStopLine = value;
                    personal_center.instance.SetValue("function_set/draw_stop_line/lock", value.ToString().ToLower(), true);
                }
            }
        }

    }
}
