/*
 * Keeps one shared manager that switches the measurement tool on and off for every measurement
 * chart function at once. Each MeasurementChartFuntion adds itself to MeasureChartfuntions in its
 * constructor and removes itself in RemoveComponent. CurrentFunc names the chart that last
 * accepted a left press, so other charts ignore mouse input while it is mid-drag. Setting
 * MeasureBtnIsChecked changes the active chart function, arms or clears every registered chart and
 * syncs the toolbar button.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineTool.Util;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Windows.Controls;
using ChartFunctionManager = Weldalio.DrawLineLib.ChartFunctionManager;
using ChartFunctionName = Weldalio.DrawLineLib.ChartFunctionManager.ChartFunctionName;


namespace Weldalio.DataVisualization.Component.MeasurementTool
{
    public class MeasureToolManager
    {
        /// <summary>
        /// Lock used only while creating the single instance lazily.
        /// </summary>
        private static readonly object _locker = new object();
        private static MeasureToolManager _measureToolManger;
        private bool _measureBtnIsChecked;
        public List<MeasurementChartFuntion> MeasureChartfuntions { get; set; } = new List<MeasurementChartFuntion>();
        /// <summary>
        /// Set by ChartMouseDown on the chart that starts a measurement; RemoveComponent clears it
        /// if that chart is removed.
        /// </summary>
        public MeasurementChartFuntion CurrentFunc;
        private MeasureToolManager()
        {

        }
        public bool MeasureBtnIsChecked
        {
            get { return _measureBtnIsChecked; }
            set
            {
                // Setting the same value returns at once, so repeated sets neither reset the
                // charts nor send the button sync again.
                if (_measureBtnIsChecked == value)
                {
                    return;
                }
                _measureBtnIsChecked = value;
                if (_measureBtnIsChecked)
                {
                    // Marks measurement as the active function. StartDrawGraphic then puts every
                    // chart into Ready and shows the ruler cursor, and the button sync reports the
                    // checked state.
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionName.Measurement;
                    MeasureChartfuntions.ForEach(x => x.StartDrawGraphic());
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.Measure)
                    {
                        IsChecked = true,
                        SelectedButtonName = DrawlineConfigNames.MeasureTool,
                    });
                }
                else
                {
                    // Clearing the active function and calling RemoveGraphic hides each
                    // measurement, sets UnDrawing so presses are ignored, and restores the arrow
                    // cursor.
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionName.Null;
                    MeasureChartfuntions.ForEach(x => x.RemoveGraphic());
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.Measure)
                    {
                        IsChecked = false,
                        SelectedButtonName = DrawlineConfigNames.MeasureTool,
                    });
                }

            }
        }

        /// <summary>
        /// Double-checked creation: the outer check skips the lock once the instance exists, and
        /// the inner check stops two threads that both passed the first check from each building
        /// one.
        /// </summary>
        public static MeasureToolManager GetInstance()
        {
            if (_measureToolManger == null)
            {
                lock (_locker)
                {
                    if (_measureToolManger == null)
                    {
                        _measureToolManger = new MeasureToolManager();
                    }
                }
            }
            return _measureToolManger;
        }
    }
}
