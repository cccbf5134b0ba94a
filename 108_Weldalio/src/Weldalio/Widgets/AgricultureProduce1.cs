/*
 * Six classes each lay out a fixed group of FuturesChain entities on a Canvas and link the
 * resulting boxes with arrow lines. Each class keeps its entities and Border boxes in static
 * fields, so every instance of a class shares one layout and one set of boxes. UpdateData passes
 * the entities to FuturesChain.SetFuturesChain with the current security, the security list and
 * the field data. It then builds one box per entity through PlotRectangle.GetSecurtiyRectangle,
 * which also adds that box to the canvas. SetCanvas only draws connectors between the boxes stored
 * by the latest UpdateData, so UpdateData must run first; before that the Border fields are still
 * null.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 农产品1区块ID
    /// </summary>
    public class AgricultureProduce1 : IChainBase
    {
        /// <summary>
        /// Static initializers run in textual order, and each later entity reads the Top and Left
        /// of earlier ones. These declarations must therefore stay in this order, or a later
        /// initializer would read a field that is still null. Here Left is SmallerRectangleWidth +
        /// RectangleGap: one small box plus one gap in from the left edge.
        /// </summary>
        static FuturesChain _chainEntity1 = new("p9999")
        {
            Top = FuturesChain.MarginTop * 2,
            Left = FuturesChain.SmallerRectangleWidth + FuturesChain.RectangleGap
        };
        /// <summary>
        /// One row below the first box. Left works out to (SmallerRectangleWidth + RectangleGap) -
        /// SmallerRectangleWidth, which is just RectangleGap.
        /// </summary>
        static FuturesChain _chainEntity2 = new("OI9999")
        {
            Top = _chainEntity1.Top + FuturesChain.RectangleHeight + FuturesChain.RectangleGap,
            Left = _chainEntity1.Left - FuturesChain.SmallerRectangleWidth
        };
        /// <summary>
        /// Same row as the second box. Left is (SmallerRectangleWidth + RectangleGap) +
        /// SmallerRectangleWidth + RectangleGap, that is 2 × (SmallerRectangleWidth +
        /// RectangleGap).
        /// </summary>
        static FuturesChain _chainEntity3 = new("y9999")
        {
            Top = _chainEntity2.Top,
            Left = _chainEntity1.Left + FuturesChain.SmallerRectangleWidth + FuturesChain.RectangleGap
        };
        /// <summary>
        /// Draws a triangle of links, all with ArrowEnds.Both: box 1's bottom to the tops of boxes
        /// 2 and 3, and box 2's right side to box 3's left. It reads the static Border fields, so
        /// UpdateData has to have filled them first.
        /// </summary>
        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle2, ArrowEnds.Both, Direction.Bottom, Direction.Top);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle3, ArrowEnds.Both, Direction.Bottom, Direction.Top);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle2, _rectangle3, ArrowEnds.Both, Direction.Right, Direction.Left);
        }

        /// <summary>
        /// Set only by UpdateData and replaced on every call with the newly created boxes;
        /// SetCanvas links whatever boxes the most recent call stored.
        /// </summary>
        static Border _rectangle1, _rectangle2, _rectangle3;
        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            // SetFuturesChain runs before any box is built, so each box is made from the entity
            // state left after that call. The array lists the entities in box order.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new FuturesChain[] { _chainEntity1, _chainEntity2, _chainEntity3 });
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
        }
    }

    /// <summary>
    /// 农产品2区块
    /// </summary>
    public class AgricultureProduce2 : IChainBase
    {
        /// <summary>
        /// Anchor of the second layout, 5 × MarginTop down. The rest are offsets from it: box 2 at
        /// 3 × MarginTop and box 3 at 7 × MarginTop in the next column, and box 4 under box 3 at 9
        /// × MarginTop + RectangleHeight.
        /// </summary>
        static FuturesChain _chainEntity1 = new("RS9999")
        {
            Top = FuturesChain.MarginTop * 5,
            Left = FuturesChain.MarginLeft
        };
        static FuturesChain _chainEntity2 = new("OI9999")
        {
            Top = _chainEntity1.Top - FuturesChain.MarginTop * 2,
            Left = _chainEntity1.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        static FuturesChain _chainEntity3 = new("RM9999")
        {
            Top = _chainEntity1.Top + FuturesChain.MarginTop * 2,
            Left = _chainEntity2.Left
        };
        static FuturesChain _chainEntity4 = new("m9999")
        {
            Top = _chainEntity3.Top+ FuturesChain.RectangleHeight + FuturesChain.MarginTop * 2,
            Left = _chainEntity3.Left
        };
        /// <summary>
        /// Third column, with Left = MarginLeft + 2 × (RectangleWidth + RectangleGap). Top works
        /// out to 3 × MarginTop + 2 × MarginTop = 5 × MarginTop, the same row as box 1. Box 6 below
        /// lands at MarginTop, above this one.
        /// </summary>
        static FuturesChain _chainEntity5 = new("y9999")
        {
            Top = _chainEntity2.Top + FuturesChain.MarginTop * 2,
            Left = _chainEntity2.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        static FuturesChain _chainEntity6 = new("p9999")
        {
            Top = _chainEntity2.Top - FuturesChain.MarginTop * 2,
            Left = _chainEntity2.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        /// <summary>
        /// Box 1 branches to boxes 2 and 3, and box 2 to boxes 5 and 6, through the one-to-two poly
        /// lines; the last argument differs between them (None versus Start). Boxes 6→5 and 3→4 get
        /// straight bottom-to-top links.
        /// </summary>
        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle1, _rectangle2, _rectangle3, ArrowEnds.Both, ArrowEnds.None);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle2, _rectangle5, _rectangle6, ArrowEnds.Both, ArrowEnds.Start);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle6, _rectangle5, ArrowEnds.Both, Direction.Bottom, Direction.Top);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle3, _rectangle4, ArrowEnds.Both, Direction.Bottom, Direction.Top);
        }

        static Border _rectangle1, _rectangle2, _rectangle3, _rectangle4, _rectangle5, _rectangle6;
        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new FuturesChain[] 
            { _chainEntity1, _chainEntity2, _chainEntity3, _chainEntity4, _chainEntity5, _chainEntity6 });
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSecurtiyRectangle(_chainEntity6, canvas);
        }
    }

    /// <summary>
    /// 农产品3区块
    /// </summary>
    public class AgricultureProduce3 : IChainBase
    {
        /// <summary>
        /// Boxes 1 and 2 stack in the first column, at Tops 3 × MarginTop and 3 × MarginTop +
        /// RectangleHeight + RectangleGap.
        /// </summary>
        static FuturesChain _chainEntity1 = new("a9999")
        {
            Top = FuturesChain.MarginTop*3,
            Left = FuturesChain.MarginLeft 
        };
        static FuturesChain _chainEntity2 = new("b9999")
        {
            Top = _chainEntity1.Top + FuturesChain.RectangleHeight + FuturesChain.RectangleGap,
            Left = _chainEntity1.Left
        };
        /// <summary>
        /// Second column, one MarginTop below box 1 at 4 × MarginTop. Box 4 beneath it sits one
        /// MarginTop above box 2, at 2 × MarginTop + RectangleHeight + RectangleGap.
        /// </summary>
        static FuturesChain _chainEntity3 = new("y9999")
        {
            Top = _chainEntity1.Top + FuturesChain.MarginTop,
            Left = _chainEntity1.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        static FuturesChain _chainEntity4 = new("m9999")
        {
            Top = _chainEntity2.Top - FuturesChain.MarginTop,
            Left = _chainEntity2.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        static FuturesChain _chainEntity5 = new("RM9999")
        {
            Top = _chainEntity4.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop * 2,
            Left = _chainEntity4.Left
        };
        /// <summary>
        /// Third column, at 4 × MarginTop - 2 × MarginTop = 2 × MarginTop. Box 7 in the same column
        /// lands at 5 × MarginTop + RectangleHeight.
        /// </summary>
        static FuturesChain _chainEntity6 = new("p9999")
        {
            Top = _chainEntity3.Top - FuturesChain.MarginTop * 2,
            Left = _chainEntity3.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        static FuturesChain _chainEntity7 = new("OI9999")
        {
            Top = _chainEntity3.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop,
            Left = _chainEntity3.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        /// <summary>
        /// Boxes 3 and 4 each join the pair 1 and 2 through two-to-one poly lines with
        /// ArrowEnds.None. Box 3 also branches to boxes 6 and 7, and 6→7 and 4→5 are plain
        /// bottom-to-top links.
        /// </summary>
        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectTwoToOneWithPolyArrowLine(canvas, _rectangle3, _rectangle1, _rectangle2, ArrowEnds.None);
            DrawLine.ConnectTwoToOneWithPolyArrowLine(canvas, _rectangle4, _rectangle1, _rectangle2, ArrowEnds.None);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle3, _rectangle6, _rectangle7, ArrowEnds.Both, ArrowEnds.Start);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle6, _rectangle7, ArrowEnds.Both, Direction.Bottom, Direction.Top);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle4, _rectangle5, ArrowEnds.Both, Direction.Bottom, Direction.Top);
        }

        static Border _rectangle1, _rectangle2, _rectangle3, _rectangle4, _rectangle5, _rectangle6, _rectangle7;
        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new FuturesChain[]
            {_chainEntity1, _chainEntity2, _chainEntity3, _chainEntity4, _chainEntity5, _chainEntity6, _chainEntity7});
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSecurtiyRectangle(_chainEntity6, canvas);
            _rectangle7 = PlotRectangle.GetSecurtiyRectangle(_chainEntity7, canvas);
        }
    }

    /// <summary>
    /// 农产品4区块
    /// </summary>
    public class AgricultureProduce4 : IChainBase
    {
        /// <summary>
        /// FontSize 14 is above the threshold of 12 in GetSecurtiyRectangle, so this box gets
        /// BiggerRectangleHeight. The non-zero Width replaces the name-based width with
        /// TwoElementWidth.
        /// </summary>
        static FuturesChain _chainEntity1 = new("WH9999")
        {
            Top = FuturesChain.MarginTop * 6,
            Left = FuturesChain.SmallerRectangleWidth,
            FontSize = 14,
            Width = FuturesChain.TwoElementWidth
        };
        /// <summary>
        /// Same row as box 1. Left advances by RectangleWidth + RectangleGap, not by
        /// TwoElementWidth.
        /// </summary>
        static FuturesChain _chainEntity2 = new("PM9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity1.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap,
            FontSize = 14,
            Width = FuturesChain.TwoElementWidth
        };
        /// <summary>
        /// A single link from box 1's right side to box 2's left side, arrowed at both ends.
        /// </summary>
        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle2, ArrowEnds.Both, Direction.Right, Direction.Left);
        }

        static Border _rectangle1, _rectangle2;
        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new FuturesChain[] { _chainEntity1, _chainEntity2 });
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
        }
    }

    /// <summary>
    /// 农产品5区块ID
    /// </summary>
    public class AgricultureProduce5 : IChainBase
    {
        static Border _rectangle1, _rectangle2, _rectangle3, _rectangle4;

        /// <summary>
        /// Box 1 sits alone on the top row at MarginTop, pushed right by SingleRectangleWidth +
        /// RectangleGap. Boxes 2 to 4 form the next row, each RectangleWidth + RectangleGap to the
        /// right of the one before.
        /// </summary>
        static FuturesChain _chainEntity1 = new("RI9999")
        {
            Top = FuturesChain.MarginTop,
            Left = FuturesChain.SingleRectangleWidth + FuturesChain.RectangleGap
        };
        static FuturesChain _chainEntity2 = new("LR9999")
        {
            Top = _chainEntity1.Top + FuturesChain.RectangleHeight + FuturesChain.RectangleGap,
            Left = FuturesChain.MarginLeft
        };
        static FuturesChain _chainEntity3 = new("JR9999")
        {
            Top = _chainEntity2.Top,
            Left = _chainEntity2.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        static FuturesChain _chainEntity4 = new("rr9999")
        {
            Top = _chainEntity2.Top,
            Left = _chainEntity3.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };
        
        /// <summary>
        /// The same triangle as the first layout, plus a link from box 3 to box 4 that uses
        /// ArrowEnds.End instead of Both.
        /// </summary>
        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle2, ArrowEnds.Both, Direction.Bottom, Direction.Top);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle3, ArrowEnds.Both, Direction.Bottom, Direction.Top);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle2, _rectangle3, ArrowEnds.Both, Direction.Right, Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle3, _rectangle4, ArrowEnds.End, Direction.Right, Direction.Left);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new FuturesChain[] { _chainEntity1, _chainEntity2, _chainEntity3, _chainEntity4 });
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas);
        }
    }

    /// <summary>
    /// 农产品6区块ID
    /// </summary>
    public class AgricultureProduce6 : IChainBase
    {
        static Border _rectangle1, _rectangle2;
        /// <summary>
        /// Same placement and size rules as the fourth layout: two 14-point boxes of
        /// TwoElementWidth side by side at 6 × MarginTop.
        /// </summary>
        static FuturesChain _chainEntity1 = new("CF9999")
        {
            Top = FuturesChain.MarginTop * 6,
            Left = FuturesChain.SmallerRectangleWidth,
            FontSize = 14,
            Width = FuturesChain.TwoElementWidth
        };
        static FuturesChain _chainEntity2 = new("CY9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity1.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap,
            FontSize = 14,
            Width = FuturesChain.TwoElementWidth
        };
        public void SetCanvas(Canvas canvas)
        {
            // Unlike the fourth layout, this single link uses ArrowEnds.End.
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle2, ArrowEnds.End, Direction.Right, Direction.Left);
        }

        
        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new FuturesChain[] { _chainEntity1, _chainEntity2 });
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
        }
    }
}
