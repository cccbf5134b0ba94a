/*
 * Static helpers for the drawing tools: the default arrow cursor, packing of RGB colours to and
 * from an int with red in the low byte, a factory that builds a new drawing object from a ToolType
 * id, and a lazily filled cache that holds one Tool instance per ToolType value.
 */
using Weldalio.UI;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    static class HelperFunctions
    {
        public static Cursor DefaultCursor { get { return Cursors.Arrow; } }//光标的形式

        /// <summary>
        /// Packs the colour as 0x00BBGGRR and drops alpha. Example: R 0x12, G 0x34, B 0x56 gives
        /// 0x563412.
        /// </summary>
        public static int color_to_int(Color clr)
        {
            byte bR = clr.R;
            byte bG = clr.G;
            byte bB = clr.B;

            int rgbBuffer = (bB << 16) + (bG << 8) + bR;
            return rgbBuffer;
        }

        /// <summary>
        /// Reverses color_to_int byte for byte and ignores the top byte. Color.FromRgb sets alpha
        /// to 255, so an RGB round trip is exact but any alpha is lost.
        /// </summary>
        public static Color int_to_color(int clr)
        {
            int rgbBuffer = clr;

            int bR = (rgbBuffer) & 0x000000FF;
            int bG = (rgbBuffer >> 8) & 0x000000FF;
            int bB = (rgbBuffer >> 16) & 0x000000FF;

            return Color.FromRgb((byte)bR, (byte)bG, (byte)bB);
        }

        /// <summary>
        /// Each call builds a new object with a parameterless constructor. Ids without a case
        /// return null, such as PercentageLine and Triangle, which GetToolByType does know.
        /// </summary>
        public static GraphicsBase CreateGraphicsById(int type_id)
        {
            GraphicsBase tmp = null;
            switch (type_id)
            {
                case (int)ToolType.Line:
                    tmp = new GraphicsLine();
                    break;
                case (int)ToolType.PathLine:
                    tmp = new GraphicsPathLine();
                    break;
                case (int)ToolType.StraightLine:
                    tmp = new GraphicsStraightLine();
                    break;
                case (int)ToolType.HalfLine:
                    tmp = new GraphicsHalfLine();
                    break;
                case (int)ToolType.ArrowLine:
                    tmp = new GraphicsArrowLine();
                    break;
                case (int)ToolType.Ellipse:
                    tmp = new GraphicsEllipse();
                    break;
                case (int)ToolType.Rectangle:
                    tmp = new GraphicsRectangle();
                    break;
                case (int)ToolType.HorizonLine:
                    tmp = new GraphicsHorizonLine();
                    break;
                case (int)ToolType.VerticalLine:
                    tmp = new GraphicsVerticalLine();
                    break;
                case (int)ToolType.ParallelLine:
                    tmp = new GraphicsParallelLine();
                    break;
                case (int)ToolType.PeriodLine:
                    tmp = new GraphicsPeriodLine();
                    break;
                case (int)ToolType.Lang3Line:
                    tmp = new Graphics3LangLine();
                    break;
                case (int)ToolType.Lang5Line:
                    tmp = new Graphics5LangLine();
                    break;
                case (int)ToolType.Lang8Line:
                    tmp = new Graphics8LangLine();
                    break;
                case (int)ToolType.GoldenSectionLine:
                    tmp = new GraphicsGoldenSectionLine();
                    break;
                case (int)ToolType.JiangEnAngleLine:
                    tmp = new GraphicsJiangEnAngleLine();
                    break;
                // Both ids share GraphicsText, and the TimeEnergyAnalysis case below builds
                // GraphicsGoldenAnalysis, so the created type does not always match the id's name.
                case (int)ToolType.ExchangeDataAction:
                case (int)ToolType.Text:
                    tmp = new GraphicsText();
                    break;
                case (int)ToolType.FibPeriodLine:
                    tmp = new GraphicsFibPeriodLine();
                    break;
                case (int)ToolType.AmplitudeRuler:
                    tmp = new GraphicsAmplitudeRuler();
                    break;
                case (int)ToolType.TimeRuler:
                    tmp = new GraphicsTimeRuler();
                    break;
                case (int)ToolType.WaveRuler:
                    tmp = new GraphicsWaveRuler();
                    break;
                case (int)ToolType.ChannelLine:
                    tmp = new GraphicsChannelLine();
                    break;
                case (int)ToolType.SpeedResistance:
                    tmp = new GraphicsSpeedResistance();
                    break;
                case (int)ToolType.AndrewPichforkLine:
                    tmp = new GraphicsAndrewPichForkLine();
                    break;
                case (int)ToolType.FenceLine:
                    tmp = new GraphicsFenceLine();
                    break;
                case (int)ToolType.TargetMeasureLine:
                    tmp = new GraphicsTargetMeasureLine();
                    break;
                case (int)ToolType.TrueCircle:
                    tmp = new GraphicsTrueCircle();
                    break;
                case (int)ToolType.NewBoxLine:
                    tmp = new GraphicsNewBoxLine();
                    break;
                case (int)ToolType.ResistanceArchLine:
                    tmp = new GraphicsResistanceArchLine();
                    break;
                case (int)ToolType.Callout:
                    tmp = new GraphicsCallout();
                    break;
                case (int)ToolType.ArrowMarkUp:
                    tmp = new GraphicsArrowMarkUp();
                    break;
                case (int)ToolType.ArrowMarkDown:
                    tmp = new GraphicsArrowMarkDown();
                    break;
                case (int)ToolType.ArrowMarker:
                    tmp = new GraphicsArrowMarker();
                    break;
                case (int)ToolType.ChengyaAnalysis:
                    tmp = new GraphicsChengyaAnalysis();
                    break;
                case (int)ToolType.TimeEnergyAnalysis:
                    tmp = new GraphicsGoldenAnalysis();
                    break;
                default:
                    return null;
            }
            return tmp;
        }

        /// <summary>
        /// Indexed by the enum's numeric value, so a ToolType value of 150 or more, or a negative
        /// one, throws IndexOutOfRangeException.
        /// </summary>
        private static Tool[] _tools = new Tool[150];
        /// <summary>
        /// Creates each tool on the first request and returns the same instance afterwards. A type
        /// with no case stays null, so each later call checks it again and returns null.
        /// </summary>
        public static Tool GetToolByType(ToolType type)
        {
            if (_tools[(int)type] == null)
            {
                switch (type)
                {
                    case ToolType.Line:
                    case ToolType.GoldenSectionLine:
                    case ToolType.PeriodLine:
                    case ToolType.FibPeriodLine:
                    case ToolType.PercentageLine:
                    case ToolType.HalfLine:
                    case ToolType.StraightLine:
                    case ToolType.Lang8Line:
                    case ToolType.Lang5Line:
                    case ToolType.Lang3Line:
                    case ToolType.ArrowLine:
                    case ToolType.RegressionTrend:
                    case ToolType.TrueCircle:
                    case ToolType.ResistanceArchLine:
                    case ToolType.TimeRuler:
                    case ToolType.SpeedResistance:
                    case ToolType.JiangEnAngleLine:
                    case ToolType.TargetMeasureLine:
                    case ToolType.AmplitudeRuler:
                    case ToolType.BullProfitLine:
                    case ToolType.BearProfitLine:
                        // These types share NormalTool with a second argument of 2; the other
                        // NormalTool groups below pass 3 or 4.
                        _tools[(int)type] = new NormalTool(type, 2);
                        break;
                    case ToolType.Pointer:
                        _tools[(int)type] = new ToolPointer();
                        break;
                    case ToolType.Ellipse:
                    case ToolType.Rectangle:
                    case ToolType.NewBoxLine:
                        _tools[(int)type] = new RectangleTyeTool(type);
                        break;
                    case ToolType.ParallelLine:
                    case ToolType.ChannelLine:
                    case ToolType.Triangle:
                    case ToolType.WaveRuler:
                    case ToolType.FenceLine:
                    case ToolType.AndrewPichforkLine:
                        _tools[(int)type] = new NormalTool(type, 3);
                        break;
                    case ToolType.FlagChannelLine:
                        _tools[(int)type] = new NormalTool(type, 4);
                        break;
                    case ToolType.ArrowMarkUp:
                    case ToolType.ArrowMarkDown:
                    case ToolType.Text:
                        // The text-type tools are split into groups that pass 1 or 2 to
                        // ToolTextBase.
                        _tools[(int)type] = new ToolTextBase(type,1);
                        break;
                    case ToolType.Callout:
                    case ToolType.ArrowMarker:
                        _tools[(int)type] = new ToolTextBase(type,2);
                        break;
                    case ToolType.Delete:
                        _tools[(int)type] = new ToolEraser();
                        break;
                    case ToolType.HorizonLine:
                    case ToolType.VerticalLine:
                        _tools[(int)type] = new ToolVerticalAndHorizontal(type);
                        break;
                    case ToolType.PathLine:
                        _tools[(int)type] = new ToolPathLine();
                        break;
                    case ToolType.Graffiti:
                        _tools[(int)type] = new ToolGraffitiLine();
                        break;
                }
            }
            return _tools[(int)type];
        }
    }
}
