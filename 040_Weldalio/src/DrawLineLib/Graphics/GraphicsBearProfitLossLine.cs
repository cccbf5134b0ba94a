/*
 * Builds the bear-side profit/loss drawing, a two-point graphic styled from the shared
 * BearProfitLoss defaults. The constructor copies those defaults and applies their scale-line
 * configs. ResetDefaultValue reapplies configs built fresh from a new BearProfitLossLine.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 空头盈亏线
    /// </summary>
    internal class GraphicsBearProfitLossLine : GraphicsProfitLossbase, GraphicsMultiScaleLinesBase
    {
        public override int ID => 107;

        public override string Name => "空头盈亏线";

        /// <summary>
        /// Both anchor points start at the default Point, (0,0).
        /// </summary>
        public GraphicsBearProfitLossLine() : this(new Point(), new Point()) { }

        public GraphicsBearProfitLossLine(Point start, Point end) : base(start, end)
        {
            // The stop-loss label comes first and the take-profit label second, the reverse of the
            // bull line.
            FirstContent = "止损价";
            SecondContent = "止盈价";
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.IsExtendRightLine;
            // The shared config list is filled on first use, so later instances reuse the same
            // list instead of initializing again.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.InitLinePropertyConfigs();
            }
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LinePropertyConfigs, null);
        }

        public void ResetDefaultValue()
        {
            // A new instance is used, so the shared defaults, whatever they now hold, do not
            // affect the reset. Only the scale-line configs are reapplied; brush, opacity,
            // thickness and the other values set in the constructor stay as they are.
            var slave = new BearProfitLossLine();
            slave.InitLinePropertyConfigs();
            SetDefaultValue(slave.LinePropertyConfigs, null);
        }
    }
}
