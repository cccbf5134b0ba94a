/*
 * Lookup helpers for the drawing-line tools: converting between a WPF Color and a packed integer
 * colour, building a graphics object from a numeric type id, and handing out one tool object per
 * ToolType. Graphics objects are created fresh on every call. Tools are created on first request
 * and kept in a static array, so every caller of GetToolByType for a given type gets the same
 * instance.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.CompositeControl;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DrawLineTool.Model;

namespace Weldalio.DrawLineTool.Util
{
    internal static class HelperFunctions
    {
        #region 光标封装
        /// <summary>
        /// Returns the standard arrow cursor on each read.
        /// </summary>
        public static Cursor DefaultCursor
        {
            get { return Cursors.Arrow; }
        }
        #endregion

        /// <summary>
        /// Hevo中颜色Int型表示和Color的转换
        /// </summary>
        /// <param name="clr"></param>
        /// <returns></returns>
        public static int ColorToInt(Color clr)
        {

            // Packs blue into bits 16-23, green into bits 8-15 and red into bits 0-7, the same
            // byte order as a Win32 COLORREF, and drops alpha. Example: pure red (255,0,0) gives
            // 255, and pure blue gives 16711680.
            var r2 = clr.R;
            var g2 = clr.G;
            var b2 = clr.B;

            int num = (b2 << 16) + (g2 << 8) + r2;

            return num;
        }

        public static Color IntToColor(int clr)
        {
            // Reverses ColorToInt. Bits above 23 are ignored and the result is always opaque, so a
            // colour with alpha below 255 does not survive a round trip.
            var r2 = clr & 0xFF;
            var g2 = (clr >> 8) & 0xFF;
            var b2 = (clr >> 16) & 0xFF;

            return Color.FromRgb((byte)r2, (byte)g2, (byte)b2);
        }

        public static GraphicsBase CreateGraphicsById(int typeId)
        {
            // Each listed id returns a new instance of its graphics class; an unlisted id returns
            // null.
            switch (typeId)
            {
                case 16:
                    return new GraphicsLine();
                case 61:
                    return new GraphicsPathLine();
                case 49:
                    return new GraphicsStraightLine();
                case 48:
                    return new GraphicsHalfLine();
                case 62:
                    return new GraphicsArrowLine();
                case 18:
                    return new GraphicsEllipse();
                case 20:
                    return new GraphicsRectangle();
                case 54:
                    return new GraphicsHorizonLine();
                case 55:
                    return new GraphicsVerticalLine();
                case 36:
                    return new GraphicsParallelLine();
                case 26:
                    return new GraphicsPeriodLine();
                case 58:
                    return new Graphics3LangLine();
                case 57:
                    return new Graphics5LangLine();
                case 56:
                    return new Graphics8LangLine();
                case 23:
                    return new GraphicsGoldenSectionLine();
                case 82:
                    return new GraphicsJiangEnAngleLine();
                case 67:
                    return new GraphicsText();
                case 27:
                    return new GraphicsFibPeriodLine();
                case 88:
                    return new GraphicsAmplitudeRuler();
                case 79:
                    return new GraphicsTimeRuler();
                case 89:
                    return new GraphicsWaveRuler();
                case 47:
                    return new GraphicsChannelLine();
                case 81:
                    return new GraphicsSpeedResistance();
                case 93:
                    return new GraphicsAndrewPichForkLine();
                case 92:
                    return new GraphicsFenceLine();
                case 87:
                    return new GraphicsTargetMeasureLine();
                case 70:
                    return new GraphicsTrueCircle();
                case 97:
                    return new GraphicsNewBoxLine();
                case 72:
                    return new GraphicsResistanceArchLine();
                case 68:
                    return new GraphicsCallout();
                case 21:
                    return new GraphicsArrowMarkUp();
                case 40:
                    return new GraphicsArrowMarkDown();
                case 103:
                    return new GraphicsArrowMarker();
                case 105:
                    return new GraphicsGraffitiLine();
                case 39:
                    return new GraphicsPercentageLine();
                case 66:
                    return new GraphicsRegressionTrend();
                case 83:
                    return new GraphicsTriangle();
                case 106:
                    return new GraphicsBullProfitLossLine();
                case 107:
                    return new GraphicsBearProfitLossLine();
                case 108:
                    return new GraphicsFlagChannelLine();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Cache of tool objects indexed by the numeric value of ToolType; a ToolType value of 150
        /// or more would index past its end and throw.
        /// </summary>
        private static Tool[] _tools = new Tool[150];

        public static Tool GetToolByType(ToolType type)
        {
            // Built on first request and shared afterwards. A type with no case here leaves its
            // slot null, so it returns null and runs through the switch again on every call.
            if (_tools[(int)type] == null)
            {
                switch (type)
                {
                    case ToolType.Line:
                    case ToolType.GoldenSectionLine:
                    case ToolType.PeriodLine:
                    case ToolType.Chafibperiodline:
                    case ToolType.PercentageLine:
                    case ToolType.StraightLine:
                    case ToolType.Line8:
                    case ToolType.Line5:
                    case ToolType.Line3:
                    case ToolType.HalfLine:
                    case ToolType.ArrowLine:
                    case ToolType.RegressionTrend:
                    case ToolType.TrueCircle:
                    case ToolType.ResistanceArchLine:
                    case ToolType.TimeRuler:
                    case ToolType.SpeedResistanceLine:
                    case ToolType.JiangEnAngleLine:
                    case ToolType.TargetMeasureLine:
                    case ToolType.RangeRuler:
                        // Types sharing a case list get the same class and constructor argument,
                        // but each type still gets its own instance in its own slot.
                        _tools[(int)type] = new NormalTool(type, 2);
                        break;
                    case ToolType.BullLoss:
                    case ToolType.BearLoss:
                        _tools[(int)type] = new ToolProfitLossBase(type);
                        break;
                    case ToolType.Pointer:
                        _tools[(int)type] = new ToolPointer();
                        break;
                    case ToolType.Ellipse:
                    case ToolType.Rectangle:
                    case ToolType.ChaNewBoxLine:
                        _tools[(int)type] = new RectangleTyeTool(type);
                        break;
                    case ToolType.PriceChannelLine:
                    case ToolType.ParallelLine:
                    case ToolType.AndrewPichForkLine:
                    case ToolType.Triangle:
                    case ToolType.WaveRuler:
                    case ToolType.FenceLine:
                        _tools[(int)type] = new NormalTool(type, 3);
                        break;
                    case ToolType.Flagchannelline:
                        _tools[(int)type] = new NormalTool(type, 4);
                        break;
                    case ToolType.ArrowMarkUp:
                    case ToolType.ArrowMarkDown:
                    case ToolType.Text:
                        _tools[(int)type] = new ToolTextBase(type, 1);
                        break;
                    case ToolType.Callout:
                    case ToolType.ArrowMarker:
                        _tools[(int)type] = new ToolTextBase(type, 2);
                        break;
                    case ToolType.VerticalLine:
                    case ToolType.HorizonLine:
                        _tools[(int)type] = new ToolOnePoint(type);
                        break;
                    case ToolType.PathLine:
                        _tools[(int)type] = new ToolPathLine();
                        break;
                    case ToolType.GraffitiLine:
                        _tools[(int)type] = new ToolGraffitiLine();
                        break;
                }
            }


            return _tools[(int)type];
        }
    }
}
