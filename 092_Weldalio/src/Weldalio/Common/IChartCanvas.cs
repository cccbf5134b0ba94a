/*
 * Describes a drawing surface exposed as a WPF Panel that places a visual by visual type, level
 * type and CurdType, and replots main, title, indicator and overlapping candle visuals. Its
 * VisualLevelType is the type VisualLevelManager orders into levels.
 */
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Abstractions;

using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Common
{
    public interface IChartCanvas
    {
        System.Windows.Controls.Panel AsPanel();
        
        /// <summary>
        /// 确定绘制层次
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="visualType"></param>
        /// <param name="visualLevelType"></param>
        /// <param name="curd"></param>
        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType, VisualLevelType visualLevelType, CurdType curd);

        void ReplotMainVisual();
        void ReplotTitleInfoVisual();
        void ReplotMainIndicatorVisual();
        void ReplotViceIndicatorVisual();

        void ReplotOverLapVisual(List<CandleVisual> visuals);
    }
}
