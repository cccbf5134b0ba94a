/*
 * Builds the 多头盈亏线 drawing tool on GraphicsProfitLossbase, with line style and level configs taken
 * from the shared BullProfitLoss defaults. Construction copies those style values and passes the
 * shared config list to SetDefaultValue. ResetDefaultValue swaps in freshly initialised configs
 * but keeps the current scales of the first two levels.
 */
using Weldalio.DrawLineTool.Util;
using Weldalio.MixedBusiness.Util;
using System.Windows;
using Weldalio.UI;
using Weldalio.DrawLineTool.Model;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsBullProfitLossLine : GraphicsProfitLossbase
    {
        public override int ID => 106;
        public override string Name => "多头盈亏线";

        /// <summary>
        /// The parameterless form chains to the two-point constructor and then switches percentage
        /// mode on.
        /// </summary>
        public GraphicsBullProfitLossLine()
            : this(new Point(), new Point())
        {
            IsPercentageMode = true;
        }

        public GraphicsBullProfitLossLine(Point start, Point end)
            : base(start, end)
        {
            // Labels run 止盈价 then 止损价, the opposite order to GraphicsBearProfitLossLine.
            FirstContent = "止盈价";
            SecondContent = "止损价";
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.IsExtendRightLine;

            // The shared default configs are initialised lazily, on first use only, and every
            // instance then receives that same list.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.InitLinePropertyConfigs();
            }

            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss.LinePropertyConfigs);
        }

        public override void ResetDefaultValue()
        {
            var tool = new BullProfitLossLine();
            tool.InitLinePropertyConfigs();
            // Reads index 0 and 1 of LineConfigs, so at least two configs must exist; their scales
            // survive the reset while everything else returns to defaults.
            tool.LinePropertyConfigs[0].Scale = this.LineConfigs[0].Scale;
            tool.LinePropertyConfigs[1].Scale = this.LineConfigs[1].Scale;
            SetDefaultValue(tool.LinePropertyConfigs);
            // The reset ends with percentage mode switched off.
            IsPercentageMode = false;
        }
    }
}
