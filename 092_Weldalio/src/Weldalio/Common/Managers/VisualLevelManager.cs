/*
 * Maps each visual layer type to a fixed integer level, its index in a private ordered list,
 * through one lazily created shared instance. The list order is the only source of levels, so
 * inserting or moving an entry renumbers every entry after it.
 */
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;

namespace Weldalio.Common.Managers
{
    public class VisualLevelManager
    {
        private static VisualLevelManager _manager;
        public static VisualLevelManager Instance
        {
            get
            {
                // Double-checked locking on _lock creates one instance; _lock is static and
                // initialized when the type is, before any Instance call.
                if (_manager == null)
                {
                    lock (_lock)
                    {
                        if (_manager == null)
                        {
                            _manager = new VisualLevelManager();
                        }
                    }
                }
                return _manager;
            }
        }

        public int GetVisualLevel(VisualLevelType visualLevelType)
        {
            // Axis gives 0, Candle 2 and RightClickMenuVisual 14; a type missing from the list
            // gives -1, as List.IndexOf does.
            return _visualLevelList.IndexOf(visualLevelType);
        }

        List<VisualLevelType> _visualLevelList = new List<VisualLevelType>()
        {
            VisualLevelType.Axis,
            VisualLevelType.CrossLine,
            VisualLevelType.Candle,
            VisualLevelType.AfterVisual,
            VisualLevelType.Drag,
            VisualLevelType.CandleTitleInfo,
            VisualLevelType.TrendTitleInfo,
            VisualLevelType.MainCustomIndicatorVisual,
            VisualLevelType.Cursor,
            VisualLevelType.MiniCrossLine,
            VisualLevelType.ViceBrushes,
            VisualLevelType.ViceHorizontalLine,
            VisualLevelType.Indicator,
            VisualLevelType.ViceCustomIndicatorVisual,
            VisualLevelType.RightClickMenuVisual,
        };


        private static object _lock = new object();
    } 
}
