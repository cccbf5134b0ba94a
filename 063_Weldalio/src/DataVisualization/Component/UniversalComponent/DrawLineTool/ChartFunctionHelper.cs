using System.Collections.Generic;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Gives a draw-line chart function the chart events it listens to: the mouse and visibility events of
    /// the pane it draws on (a deputy (indicator) pane or the main chart), and the mouse-move, key and
    /// draw-line operation events that every drawing pane takes. The chart group then hands it each event
    /// of its NeededEvents.
    /// </summary>
    public static class ChartFunctionHelper
    {
        private static readonly EventType[] DeputyChartEvents =
        {
            EventType.DeputyChartMouseDown,
            EventType.DeputyChartMouseUp,
            EventType.DeputyChartMouseDoubleClick,
            EventType.DeputyChartIsVisibleChanged,
        };

        private static readonly EventType[] MainChartEvents =
        {
            EventType.MasterChartMouseDown,
            EventType.MasterChartMouseUp,
            EventType.MasterChartMouseDoubleClick,
            EventType.MasterChartDataUpdateComplete,
            EventType.ChartVisibleChanged,
        };

        private static readonly EventType[] DrawingEvents =
        {
            EventType.ChartMouseMove,
            EventType.DeleteKey,
            EventType.KeyDown,
            EventType.DrawlineUndo,
            EventType.DrawlineCopy,
            EventType.DrawlineHide,
            EventType.DrawlineDelete,
            EventType.DrawlineLock,
            EventType.DrawlineShowProperty,
            EventType.DrawlineContinue,
        };

        /// <summary>The function draws on a deputy (indicator) pane.</summary>
        public static void WidthDeputChartEvents(IChartFunction function)
        {
            AddEvents(function, DeputyChartEvents);
        }

        /// <summary>The function draws on the main chart.</summary>
        public static void WidthMainChartEvents(IChartFunction function)
        {
            AddEvents(function, MainChartEvents);
        }

        private static void AddEvents(IChartFunction function, EventType[] paneEvents)
        {
            if (function.NeededEvents == null)
                function.NeededEvents = new List<EventType>();
            foreach (var type in paneEvents)
            {
                if (!function.NeededEvents.Contains(type))
                    function.NeededEvents.Add(type);
            }
            foreach (var type in DrawingEvents)
            {
                if (!function.NeededEvents.Contains(type))
                    function.NeededEvents.Add(type);
            }
        }
    }
}
