/*
 * Static helpers for the drawing library. They provide a shared typeface and text builder,
 * conversion between a WPF Color and a packed integer, a factory that maps numeric type ids to new
 * graphics objects, and a cache of tool objects indexed by ToolType. GetToolByType builds a tool
 * on first request and returns that same instance on every later call, so all callers share one
 * tool's state per type. CreateGraphicsById builds a new object on each call and returns null for
 * ids it does not list.
 */
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using Weldalio.DrawLineLib.ConfigModels;

namespace Weldalio.DrawLineLib
{
    public static class HelperFunctions
    {
        /// <summary>
        /// Shared by GetFormattedText, so all text measured or drawn through it uses the theme's
        /// default family at normal style, weight and stretch.
        /// </summary>
        public static readonly Typeface tf = new Typeface(Weldalio.UI.Theme.Fonts.DefaultFontFamily, System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal);

        /// <summary>
        /// Slots are indexed by (int)ToolType, so a ToolType value of 150 or more makes
        /// GetToolByType throw IndexOutOfRangeException. A slot stays null until its type is first
        /// requested.
        /// </summary>
        private static Tool[] _tools = new Tool[150];

        public static Cursor DefaultCursor
        {
            get
            {
                return System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Packs the colour as 0x00BBGGRR, with red in the lowest byte; alpha is dropped. Example:
        /// R=0x12, G=0x34, B=0x56 gives (0x56&lt;&lt;16)+(0x34&lt;&lt;8)+0x12 = 0x563412.
        /// </summary>
        public static int color_to_int(Color clr)
        {
            byte r = clr.R;
            byte g = clr.G;
            byte b = clr.B;
            int color = (b << 16) + (g << 8) + r;
            return color;
        }

        /// <summary>
        /// Inverse of color_to_int: red comes from the lowest byte, green from the next and blue
        /// from the third, and any higher bits are ignored. Example: 0x563412 gives R=0x12, G=0x34,
        /// B=0x56. Color.FromRgb makes the result fully opaque, whatever alpha the packed colour
        /// came from.
        /// </summary>
        public static Color int_to_color(int clr)
        {
            int r = (clr) & 0xFF;
            int g = (clr >> 8) & 0xFF;
            int b = (clr >> 16) & 0xFF;
            return Color.FromRgb((byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// Maps an integer type id to a new graphics instance of the matching class. The ids are
        /// not in order and not contiguous, so an id missing from this switch gets no object.
        /// </summary>
        public static Weldalio.DrawLineLib.Graphics.GraphicsBase CreateGraphicsById(int type_id)
        {
            switch (type_id)
            {
                case 16:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsLine();
                case 61:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsPathLine();
                case 49:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsStraightLine();
                case 48:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsHalfLine();
                case 62:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsArrowLine();
                case 18:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsEllipse();
                case 20:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsRectangle();
                case 54:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsHorizonLine();
                case 55:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsVerticalLine();
                case 36:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsParallelLine();

                case 26:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsPeriodLine();
                case 58:
                    return new Weldalio.DrawLineLib.Graphics.Graphics3LangLine();
                case 57:
                    return new Weldalio.DrawLineLib.Graphics.Graphics5LangLine();
                case 56:
                    return new Weldalio.DrawLineLib.Graphics.Graphics8LangLine();
                case 23:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsGoldenSectionLine();

                case 82:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsJiangEnAngleLine();
                case 67:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsText();
                case 27:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsFibPeriodLine();
                case 88:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsAmplitudeRuler();
                case 79:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsTimeRuler();

                case 89:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsWaveRuler();
                case 47:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsChannelLine();
                case 81:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsSpeedResistance();
                case 93:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsAndrewPichForkLine();
                case 92:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsFenceLine();

                case 87:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsTargetMeasureLine();
                case 70:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsTrueCircle();
                case 97:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsNewBoxLine();
                case 72:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsResistanceArchLine();
                case 68:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsCallout();

                case 21:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsArrowMarkUp();
                case 40:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsArrowMarkDown();
                case 103:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsArrowMarker();
                case 98:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsChengyaAnalysis();
                case 99:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsGoldenAnalysis();
                case 105:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsGraffitiLine();
                case 66:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsRegressionTrend();
                case 83:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsTriangle();
                case 39:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsPercentageLine();
                case 108:
                    return new Weldalio.DrawLineLib.Graphics.GraphicsFlagChannelLine();
            }
            // Reached for any id not listed above, so callers must handle a null result.
            return null;
        }

        /// <summary>
        /// Builds the tool for a type on first request and stores it in _tools; later calls return
        /// that stored object. A type not handled by the switch leaves its slot null, so the method
        /// returns null for it and re-runs the switch on every call.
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
                    case ToolType.BearProfitLine :
                            // These types share the NormalTool class and differ only by the type
                            // passed in; the integer is 2 here, 3 for the group below and 4 for
                            // FlagChannelLine.
                            _tools[(int)type] = new NormalTool(type, 2);
                        break;
                    case ToolType.Pointer:
                        _tools[(int)type] = new ToolPointer();
                        break;
                    case ToolType.Ellipse:
                    case ToolType.Rectangle:
                    case ToolType.NewBoxLine:
                        // Ellipse, Rectangle and NewBoxLine share one tool class, which is given
                        // the type.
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
                        // ToolTextBase is built with 1 for these three types and with 2 for
                        // Callout and ArrowMarker below.
                        _tools[(int)type] = new ToolTextBase(type, 1);
                        break;
                    case ToolType.Callout:
                    case ToolType.ArrowMarker:
                        _tools[(int)type] = new ToolTextBase(type, 2);
                        break;
                    case ToolType.Delete:
                        _tools[(int)type] = new ToolEraser();
                        break;
                    case ToolType.HorizonLine:
                    case ToolType.VerticalLine:
                        // Horizontal and vertical lines share one tool class, which is told the
                        // type.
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

        public static FormattedText GetFormattedText(string text, Brush brush, double size)
        {
            // Uses the current culture, left-to-right flow and the shared typeface tf; size is the
            // em size passed straight to FormattedText.
            return new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, size, brush);
        }
    }
}
