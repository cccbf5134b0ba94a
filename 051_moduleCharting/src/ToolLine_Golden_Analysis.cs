/*
 * Builds a golden-section drawing on the chart from two base prices fetched from the data service,
 * not from mouse input. Add_Atuo_DrawLine checks the period, market and rights status, and removes
 * an existing golden-section drawing instead of adding another. Otherwise request_line_data
 * requests the upper and lower base points. Its callback derives the intermediate levels, adds the
 * drawing through ToolObject.AddNewObject, saves the lines and then zooms or refreshes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using System.Collections.Generic;
using Weldalio.Core;

namespace Module.Charting
{
    class ToolLine_Golden_Analysis : ToolObject
    {
        public ToolLine_Golden_Analysis()
        {
        }
        #region request server data
        /// <summary>
        /// Sends one realtime request for the widget's security with two fields and builds the
        /// drawing in the DoneUI callback. Every failure path shows the same error tip and adds
        /// nothing, including any exception inside the try block.
        /// </summary>
        public void request_line_data(DrawingCanvas drawingCanvas)
        {
            List<Field> field_list = new List<Field>();
            field_list.Add(IwencaiField.from_ui_text("黄金分割线上基点"));
            field_list.Add(IwencaiField.from_ui_text("黄金分割线下基点"));
            var args = new RealtimeRequestArgs(drawline_instance.get_instance()._Widget.security, field_list);
            DataService.Current.Provider.SendRequest(args).DoneUI(delegate(Requestor req1, ReplyData data)
            {
                var reply = data as RealtimeReplyData;
                // The requestor goes to GC_Timer_Instance before any check, so this also happens
                // when the reply is empty.
                GC_Timer_Instance.GetInstance().AddNewRequest(req1);
                if (reply.data.Count == 0)
                {
                    drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                    return;
                }
                try
                {
                    var kvs = reply.data[drawline_instance.get_instance()._Widget.security];
                    Rect rc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                    double y_upper = 0, y_lower = 0, y_1 = 0, y_0809 = 0, y_618 = 0, y_500 = 0, y_382 = 0, y_191 = 0;
                    double d_upper = 0, d_lower = 0;
                    FieldValue iwfv;
                    if (kvs.TryGetValue(IwencaiField.from_ui_text("黄金分割线上基点"), out iwfv))
                    {
                        d_upper = iwfv.ValueAs<double>();
                        y_upper = drawline_instance.get_instance()._Widget.get_point_y_from_price(d_upper);
                    }
                    else
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                        return;
                    }
                    if (kvs.TryGetValue(IwencaiField.from_ui_text("黄金分割线下基点"), out iwfv))
                    {
                        d_lower = iwfv.ValueAs<double>();
                        y_lower = drawline_instance.get_instance()._Widget.get_point_y_from_price(d_lower);
                    }
                    else
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                        return;
                    }
                    // Both base points must be present and not NaN before any level is derived.
                    if (double.IsNaN(d_upper) || double.IsNaN(d_lower))
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                        return;
                    }
                    // Each level is d_lower plus a fraction of the absolute span. For example, an
                    // upper of 20 and a lower of 10 give a span of 10, and levels of 18.09, 16.18,
                    // 15, 13.82 and 11.91 for 0.809 down to 0.191.
                    var value = Math.Abs(d_upper - d_lower);
                    y_1 = drawline_instance.get_instance()._Widget.get_point_y_from_price(d_upper);
                    y_0809 = drawline_instance.get_instance()._Widget.get_point_y_from_price(value * 0.809 + d_lower);
                    y_618 = drawline_instance.get_instance()._Widget.get_point_y_from_price(value * 0.618 + d_lower);
                    y_500 = drawline_instance.get_instance()._Widget.get_point_y_from_price(value * 0.5 + d_lower);
                    y_382 = drawline_instance.get_instance()._Widget.get_point_y_from_price(value * 0.382 + d_lower);
                    y_191 = drawline_instance.get_instance()._Widget.get_point_y_from_price(value * 0.191 + d_lower);

                    // All seven points share the horizontal centre of the plot area, and only
                    // their y values carry the levels; a plot from 40 to 840 puts them at x = 440.
                    Point point_0 = new Point(((rc.Left + rc.Right) / 2), y_lower);
                    Point point_1 = new Point(((rc.Left + rc.Right) / 2), y_1);
                    Point point_0809 = new Point(((rc.Left + rc.Right) / 2), y_0809);
                    Point point_618 = new Point(((rc.Left + rc.Right) / 2), y_618);
                    Point point_500 = new Point(((rc.Left + rc.Right) / 2), y_500);
                    Point point_382 = new Point(((rc.Left + rc.Right) / 2), y_382);
                    Point point_191 = new Point(((rc.Left + rc.Right) / 2), y_191);
                    GraphicsGoldenAnalysis gga = new GraphicsGoldenAnalysis(
                        point_0, point_1, point_0809, point_618, point_500, point_382, point_191, drawingCanvas.LineWidth,
                        DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true, true);
                    // The same price expressions are stored on the drawing beside the two base
                    // prices.
                    var price0809 = value * 0.809 + d_lower;
                    var price618 = value * 0.618 + d_lower;
                    var price500 = value * 0.5 + d_lower;
                    var price382 = value * 0.382 + d_lower;
                    var price191 = value * 0.191 + d_lower;
                    gga.d_1 = d_upper;
                    gga.d_0809 = price0809;
                    gga.d_618 = price618;
                    gga.d_500 = price500;
                    gga.d_382 = price382;
                    gga.d_191 = price191;
                    gga.d_base = d_lower;

                    // False leaves the drawing unselected. It is still clipped, added and given
                    // the mouse capture.
                    AddNewObject(drawingCanvas, gga, false);
                    drawline_instance.get_instance()._is_delete_line = true;
                    drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),
                        drawline_instance.get_instance().get_cur_period());
                    // If the lower base maps below the plot bottom, or the upper base above its
                    // top, zoom_kline is called instead of a plain redraw.
                    if (y_lower > rc.Bottom || y_upper < rc.Top)
                    {
                        drawline_instance.get_instance()._Widget.zoom_kline();
                    }
                    else
                    {
                        gga.RefreshDrawing();
                    }
                    // Reached only when every step above succeeded.
                    drawline_instance.get_instance()._Widget.list_auto_drawline_has_requested.Add(ToolType.GoldenLine_Analysis);
                }
                catch (System.Exception)
                {
                    drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                }
            });
        }
        #endregion
        /// <summary>
        /// Non-day periods and disallowed securities get the same tip.
        /// </summary>
        public override void Add_Atuo_DrawLine(DrawingCanvas drawingCanvas)
        {
            int grop_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(grop_id);
            if (drawline_instance.get_instance().get_cur_period() != Periods.day)
            {
                drawline_instance.get_instance()._Widget.show_error_tip("目前只支持(沪深市场)前复权日线下的自动画线，\r\n          可以通过右键进行复权状态的更改。");
                return;
            }
            var security = drawline_instance.get_instance()._Widget.security;
            bool is_guding = security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk);
            bool is_zhishu = security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex);
            // An index passes whatever its rights status; a stock must be in one of the three
            // listed markets with Pre status. For example, a Shenzhen A-share in another status
            // gives false == false, which is true, so it is rejected.
            if ((is_guding && info.right_opt.Status == RightStatus.Pre) == false && !is_zhishu)
            {
                drawline_instance.get_instance()._Widget.show_error_tip("目前只支持(沪深市场)前复权日线下的自动画线，\r\n          可以通过右键进行复权状态的更改。");
                return;
            }
            // Only the first golden-section drawing found is removed and the deletion saved.
            // Returning right after Remove keeps the loop from stepping on after the list changed.
            foreach (var visual in drawingCanvas.GraphicsList)
            {
                if (visual is GraphicsGoldenAnalysis)
                {
                    drawingCanvas.GraphicsList.Remove(visual);
                    drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
                    return;
                }
            }
            request_line_data(drawingCanvas);
        }

        /// <summary>
        /// These empty handlers give this tool no mouse drawing, and they replace ToolObject's
        /// handle dragging and dashed guide.
        /// </summary>
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
        }
        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
        }
    }
}
