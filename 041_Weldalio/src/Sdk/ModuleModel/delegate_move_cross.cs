using System;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Moves the crosshair of the charts linked to a chart group to the bar between two times of the
    /// given period (the old chart engine's time axis and chart groups raise it; the multi-period page
    /// handles it). can_equal lets the bar stand on the start time itself.
    /// </summary>
    public delegate void delegate_move_cross(DateTime start_datetime, DateTime end_datetime, Period mouse_over_pack_period, bool can_equal);
}
