/*
 * Event argument types for chart events. The drawline variant also carries the control whose state
 * changed, the kind of change, the selected button name, and checked and visible flags.
 */
using System;

namespace Weldalio.DataVisualization.Interface
{
    public class ChartEventArgs : EventArgs
    {
        public bool IsDone { get; set; }
        public EventArgs RealEventArgs { get; set; }
        public bool ShowCrossLine { get; set; }
    }

    public class DrawlineControlStateChartEventArgs : ChartEventArgs
    {
        public object DrawlineControl { get; set; }
        public DrawlineControlStateType DrawlineButtonStateType { get; set; }
        public string SelectedButtonName { get; set; }
        public bool IsChecked { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// Only the control and the state type are set here; the button name and the flags keep
        /// their defaults (null and false) until assigned.
        /// </summary>
        public DrawlineControlStateChartEventArgs(object drawlineControl,
            DrawlineControlStateType drawlineButtonStateType)
        {
            this.DrawlineControl = drawlineControl;
            this.DrawlineButtonStateType = drawlineButtonStateType;
        }
    }
}
