/*
 * Builds the bull-side profit/loss drawing, mirroring the bear line but reading the shared
 * BullProfitLoss defaults. The constructor copies those settings and applies their scale-line
 * configs. ResetDefaultValue reapplies configs from a freshly initialized BullProfitLossLine.
 */
using System.Windows;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 多头盈亏线
    /// </summary>
    internal class GraphicsBullProfitLossLine : GraphicsProfitLossbase, GraphicsMultiScaleLinesBase
    {
        public override int ID => 106;

        public override string Name => "多头盈亏线";

        /// <summary>
        /// Both anchor points start at the default Point, (0,0).
        /// </summary>
        public GraphicsBullProfitLossLine() : this(new Point(), new Point()) { }

        public GraphicsBullProfitLossLine(Point start, Point end) : base(start, end)
        {
            // Here the take-profit label comes first and the stop-loss label second.
            FirstContent = "止盈价";
            SecondContent = "止损价";
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.IsExtendRightLine;
            // The shared config list is initialized only when empty, so every later instance
            // applies the same list.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.InitLinePropertyConfigs();
            }
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LinePropertyConfigs, null);
        }

        public void ResetDefaultValue()
        {
            // Taking configs from a new instance ignores the current shared defaults. Only the
            // scale-line configs change; brush, opacity and the other constructor values are left
            // untouched.
            var slave = new BullProfitLossLine();
            slave.InitLinePropertyConfigs();
            SetDefaultValue(slave.LinePropertyConfigs, null);
        }
    }
}
