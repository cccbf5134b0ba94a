using WarnData = Weldalio.Sdk.StockWarn.WarnData;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The saved form of a price-alert line (GraphicsWarnLine): the alert it
    /// stands for, with the line's width, colour and adjustment. The canvas does not write alert lines with
    /// the drawings (DrawingCanvas skips them): it builds them again from the alerts (LoadWarnLine).
    /// </summary>
    public class PropertiesGraphicsWarnLine : PropertiesGraphicsBase
    {
        public WarnData warnData;

        public PropertiesGraphicsWarnLine()
        {
        }

        /// <summary>A line for an alert that has none yet, in the canvas' drawing colour.</summary>
        public PropertiesGraphicsWarnLine(WarnData warn_data)
        {
            warnData = warn_data;
            lineWidth = 1;
            objectColor = DrawingCanvas_instance.get_instance().ObjectColor;
            ID = 103;
            name = "预警线";
        }

        public PropertiesGraphicsWarnLine(GraphicsWarnLine line)
        {
            warnData = line._warnData;
            lineWidth = line.LineWidth;
            objectColor = line.ObjectColor;
            ID = line.Id;
            name = line.Name;
            fuquan_state = line.fuquan_state;
            version = line.version;
        }

        public override GraphicsBase CreateGraphics()
        {
            return new GraphicsWarnLine(warnData, lineWidth, objectColor, fuquan_state, version);
        }
    }
}
