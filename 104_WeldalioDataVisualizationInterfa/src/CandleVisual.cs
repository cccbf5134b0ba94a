/*
 * Abstract base for the candle chart visuals: each is a DrawingVisual that renders into itself in
 * DoPlot, using the data, axes and styles held in CandleParameter.
 */
using GalvoLin.Interface;

using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
	public abstract class CandleVisual : DrawingVisual, IPaintDrawingVisual
	{
		/// <summary>
		/// Pixel offsets used to place the highest and lowest price labels beside a candle.
		/// </summary>
		public static int RightArrXOffset { get; } = 1;
		public static int LowestArrowYOffset { get; } = 4;
		public static int HighestArrowYOffset { get; } = 12;



		public KLineSourcePrice SourcePrice { get; set; }
		public bool IsUsePercentage { get; set; }
		public bool IsUseDrawLine { get; set; } = true;
		public bool IsOverTurn { get; set; }
		public CandleParameter CandleParameter { get; set; } = new CandleParameter();

		/// <summary>
		/// 是否绘制画竖线
		/// </summary>
		public bool IsDrawSkipLine { get; set; } = true;

		public abstract void DoPlot();

		public abstract DrawingVisual AsDrawingVisual();
	}
}
