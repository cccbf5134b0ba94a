/*
 * Builds the 空头盈亏线 drawing tool on GraphicsProfitLossbase, taking its line style and level configs
 * from the shared BearProfitLoss defaults. The constructors copy those style values and pass the
 * shared config list to SetDefaultValue. ResetDefaultValue instead applies freshly initialised
 * configs that keep the tool's current first two scales.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.MixedBusiness.Util;
using Weldalio.UI;
using System.Windows;

namespace Weldalio.DrawLineTool.Graphics
{
    class GraphicsBearProfitLossLine : GraphicsProfitLossbase
    {
        public override int ID => 107;
        public override string Name => "空头盈亏线";

        /// <summary>
        /// Percentage mode is turned on only after the two-point constructor has run;
        /// ResetDefaultValue later turns it off again.
        /// </summary>
        public GraphicsBearProfitLossLine()
            : this(new Point(), new Point())
        {
            IsPercentageMode = true;
        }

        public GraphicsBearProfitLossLine(Point start, Point end)
            : base(start, end)
        {
            // The labels run 止损价 then 止盈价, the reverse order of GraphicsBullProfitLossLine.
            FirstContent = "止损价";
            SecondContent = "止盈价";
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.IsExtendRightLine;

            // The shared default list is filled only while it is empty, so every later instance is
            // handed that same list.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LinePropertyConfigs.Count== 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.InitLinePropertyConfigs();
            }

            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss.LinePropertyConfigs);
        }

        public override void ResetDefaultValue()
        {
            var tool = new BearProfitLossLine();
            tool.InitLinePropertyConfigs();
            // Carries the current Scale of the first two LineConfigs into the fresh defaults, so
            // this tool needs at least two configs or the indexing throws.
            tool.LinePropertyConfigs[0].Scale = this.LineConfigs[0].Scale;
            tool.LinePropertyConfigs[1].Scale = this.LineConfigs[1].Scale;

            SetDefaultValue(tool.LinePropertyConfigs);

            // After a reset, percentage mode is off, unlike a tool built with the parameterless
            // constructor.
            IsPercentageMode = false;
        }
    }
}
