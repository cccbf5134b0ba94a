/*
 * Builds an automatic golden-section overlay for the current security on the day chart.
 * Add_Atuo_DrawLine checks the period and market, and removes an overlay that is already drawn, so
 * calling it again toggles the overlay off. Otherwise it starts request_line_data. That method
 * asynchronously fetches an upper and a lower base price and derives five levels between them. It
 * converts every price to a y coordinate, adds one GraphicsGoldenAnalysis object, saves the
 * drawings to XML, and then zooms or refreshes. Every failure path shows the same tip, and the
 * mouse handlers are overridden to do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using Weldalio.DataModel.Business;

// 说明: 本项目是 GraphicsObject 中的其他工具部分的 ToolObject 的子类。
namespace Weldalio.Widgets
{
    class ToolLine_Golden_Analysis : ToolObject
    {
        //-------------------------------------------------------------------------

        public ToolLine_Golden_Analysis()
        {
        }

        //-------------------------------------------------------------------------

        public async void request_line_data(DrawingCanvas drawingCanvas)
        {
            List<IwencaiField> fields = new List<IwencaiField>();
            fields.Add(IwencaiField.from_ui_text("黄金分割线上基点"));
            fields.Add(IwencaiField.from_ui_text("黄金分割线下基点"));
            // The request covers only the security of the current widget, and the reply is later
            // indexed by that same security.
            List<Security> codes = new List<Security>() { drawline_instance.get_instance()._Widget.Security };
            try
            {
                // A failed request lands in the catch below, which shows the tip.
                var reply = new WencaiRealtimeReplyData(await DataCenterExtension.RequestWencaiRealtime(Weldalio.Sdk.NewProtocol.DataCenter, codes, fields), null);
                // An empty reply means no data for this security, so the tip is shown and nothing
                // is drawn.
                if (reply.data.Count == 0)
                {
                    TippBox.Show("Common.TipBox.NoHJFGX",
                        drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                    return;
                }
                Dictionary<Field, FieldValue> ret = reply.data[drawline_instance.get_instance()._Widget.Security];
                // The plot area gives the horizontal centre of every point and the bounds used to
                // decide between zooming and refreshing.
                Rect rc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

                double base_up_y = 0.0;
                double base_down_y = 0.0;
                double base_up_d = 0.0;
                double base_down_d = 0.0;

                FieldValue val;
                // Both base fields must be present; a missing one shows the tip and stops before
                // any object is added.
                if (ret.TryGetValue(IwencaiField.from_ui_text("黄金分割线上基点"), out val))
                {
                    base_up_d = val.ValueAsDouble();
                    base_up_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(base_up_d);
                }
                else
                {
                    TippBox.Show("Common.TipBox.NoHJFGX",
                        drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                    return;
                }

                if (ret.TryGetValue(IwencaiField.from_ui_text("黄金分割线下基点"), out val))
                {
                    base_down_d = val.ValueAsDouble();
                    base_down_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(base_down_d);
                }
                else
                {
                    TippBox.Show("Common.TipBox.NoHJFGX",
                        drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                    return;
                }

                // A NaN base price would make every derived level NaN, so it is rejected with the
                // same tip.
                if (double.IsNaN(base_up_d) || double.IsNaN(base_down_d))
                {
                    TippBox.Show("Common.TipBox.NoHJFGX",
                        drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                    return;
                }

                // Each level is base_down_d + d_sub * fraction. For example, with an upper base of
                // 12 and a lower base of 10, d_sub is 2, so the 0.618 level is 10 + 1.236 = 11.236
                // and the 0.191 level is 10.382.
                double d_sub = Math.Abs(base_up_d - base_down_d);
                //获取左边的原始基准线的y坐标位置
                double base_up_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(base_up_d);
                double base_down_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(base_down_d);

                double _0809_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price((d_sub * 0.809) + base_down_d);
                double _618_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price((d_sub * 0.618) + base_down_d);
                double _500_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price((d_sub * 0.500) + base_down_d);
                double _382_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price((d_sub * 0.382) + base_down_d);
                double _191_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price((d_sub * 0.191) + base_down_d);
                // Every point shares the x of the plot-area centre, for example (40 + 800) / 2 =
                // 420; only y, derived from price, differs between them.
                Point base_down_point = new Point((rc.Left + rc.Right) / 2, base_down_point_y);

                Point base_up_point = new Point((rc.Left + rc.Right) / 2, base_up_point_y);
                Point _0809_point = new Point((rc.Left + rc.Right) / 2, _0809_point_y);

                Point _618_point = new Point((rc.Left + rc.Right) / 2, _618_point_y);

                Point _500_point = new Point((rc.Left + rc.Right) / 2, _500_point_y);

                Point _382_point = new Point((rc.Left + rc.Right) / 2, _382_point_y);

                Point _191_point = new Point((rc.Left + rc.Right) / 2, _191_point_y);


                // The two trailing true arguments and the 0, 1 pair are passed as given; the width
                // and colour come from the current canvas settings.
                GraphicsGoldenAnalysis goldenLine = new GraphicsGoldenAnalysis(
                    base_down_point, base_up_point, _0809_point, _618_point, _500_point, _382_point, _191_point,
                    drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true, true);
                // The price values are recomputed with the same formula used for the y
                // coordinates, so the stored prices match the pixel points.
                double _0809_base_value = (d_sub * 0.809) + base_down_d;
                double _618_base_value = (d_sub * 0.618) + base_down_d;
                double _500_base_value = (d_sub * 0.500) + base_down_d;
                double _382_base_value = (d_sub * 0.382) + base_down_d;
                double _191_base_value = (d_sub * 0.191) + base_down_d;
                goldenLine.d_1 = base_up_d;
                goldenLine.d_0809 = _0809_base_value;
                goldenLine.d_618 = _618_base_value;
                goldenLine.d_500 = _500_base_value;
                goldenLine.d_382 = _382_base_value;
                goldenLine.d_191 = _191_base_value;
                goldenLine.d_base = base_down_d;

                // is_refresh is false, so the overlay is not selected and OnMouseMove will not
                // drag its handles. AddNewObject still clears the crosshair dash line, clips the
                // object and captures the mouse.
                AddNewObject(drawingCanvas, goldenLine, false);
                drawline_instance.get_instance()._is_delete_line = true;
                drawline_instance.get_instance()._Widget.save_draw_line_to_xml(
                    drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
                // WPF y grows downward, so the lower base falling below the plot bottom, or the
                // upper base rising above its top, means the overlay is off screen. In that case
                // the chart is zoomed instead of just redrawing the object.
                if (base_down_y > rc.Bottom || base_up_y < rc.Top)
                {
                    drawline_instance.get_instance()._Widget.zoom_kline();
                }
                else
                {
                    goldenLine.RefreshDrawing();
                }
                // Reached only after the overlay has been added and saved; a failure anywhere
                // earlier skips this record.
                drawline_instance.get_instance()._Widget.list_auto_drawline_has_requested.Add(ToolType.GoldenLine_Analysis);
            }
            catch (Exception)
            {
                // Catches failures of the request and of later steps alike, showing the same tip
                // used for missing data.
                TippBox.Show("Common.TipBox.NoHJFGX",
                    drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                return;
            }

        }

        //-------------------------------------------------------------------------

        public override void Add_Atuo_DrawLine(DrawingCanvas drawingCanvas)
        {
            // The candle group id selects the candle info whose rights status is checked below.
            int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info cur_ci = candle_instance.get_instance().get_candle_info(group_id);
            // Only the day period is accepted; every other period shows the day-line tip and
            // returns.
            if (drawline_instance.get_instance().get_cur_period() != Periods.day) //是日线才可进行K线图形识别
            {
                TippBox.Show("Common.TipBox.DayLineAutoDraw",
                    drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                return;
            }
            Security security = drawline_instance.get_instance()._Widget.Security;

            // Accepted cases are stocks in the three listed markets whose rights status is FuQuan,
            // or any of the four index markets; everything else shows the tip.
            if (!((security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk)
                && cur_ci.right_opt.Status == RightStatus.FuQuan)
                || security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry)))//不是指数或者全服权的个股
            {
                TippBox.Show("Common.TipBox.DayLineAutoDraw",
                    drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                return;
            }

            // An existing golden overlay is removed and the deletion saved instead of drawing a
            // new one. Returning right after Remove stops the enumeration over the changed list,
            // and only the first match is removed.
            foreach (Visual visual in drawingCanvas.GraphicsList)
            {
                if (visual is GraphicsGoldenAnalysis)
                {
                    drawingCanvas.GraphicsList.Remove(visual);
                    drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
                    return;
                }
            }
            // Not awaited: this method returns before the data arrives, and the overlay appears
            // later from the continuation.
            request_line_data(drawingCanvas);
        }


        //-------------------------------------------------------------------------

        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Overridden to do nothing, so pressing the mouse with this tool starts no drawing and
            // touches no drawing state.
            return;
        }

        //-------------------------------------------------------------------------

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            // Overridden to do nothing, which also skips the base handle dragging and crosshair
            // dash line.
            return;
        }

        //-------------------------------------------------------------------------
    }
}
