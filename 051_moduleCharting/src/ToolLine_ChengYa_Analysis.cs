/*
 * Draws a support/resistance analysis line automatically instead of from the mouse.
 * Add_Atuo_DrawLine checks the chart period, market and price adjustment, removes an existing line
 * of this kind if present, and otherwise calls request_line_data, which fetches the 支撑位 and 压力位
 * fields for the current security. The reply handler converts both prices to y positions, adds a
 * vertical GraphicsChengYaAnalysis at the plot area's horizontal center, saves the drawings and
 * either zooms the candles or redraws. Every failure path shows the same error tip.
 */
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    class ToolLine_ChengYa_Analysis : ToolObject
    {
        /// <summary>
        /// No cursor is loaded here, and the mouse handlers below are empty.
        /// </summary>
        public ToolLine_ChengYa_Analysis()
        {
        }

        /// <summary>
        /// Sends one realtime request for the two price fields and does all drawing in the DoneUI
        /// callback, so the shape appears only after the reply arrives.
        /// </summary>
        public void request_line_data(DrawingCanvas drawingCanvas)
        {            
            List<Field> todoItems = new List<Field>();
            todoItems.Add(IwencaiField.from_ui_text("支撑位"));
            todoItems.Add(IwencaiField.from_ui_text("压力位"));
            RealtimeRequestArgs reqArgs = new RealtimeRequestArgs(drawline_instance.get_instance()._Widget.Security, todoItems);
            Requestor req = DataService.Current.Provider.SendRequest(reqArgs);
            req.DoneUI((req1, data) =>
            {

                var reply = data as Weldalio.Sdk.Quotes.RealtimeReplyData;
                // The finished requestor is handed to GC_Timer_Instance.
                Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(req1);
                // An empty reply shows the error tip and draws nothing.
                if (reply.data.Count == 0)
                {
                    drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                    return;
                }

                try
                {

                    // Any exception in this block, for instance from a missing security entry,
                    // ends in the catch below and its error tip.
                    var target = reply.data[drawline_instance.get_instance()._Widget.Security];
                    Rect chartPaintArea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                    double ratio = 0;
                    double lowerPrice = 0.0;
                    double upperPrice = 0.0;
                    double lowerY = 0;

                    FieldValue value;
                    // Both fields must be present and neither price NaN; each failing case returns
                    // with the same tip before anything is added.
                    if (target.TryGetValue(IwencaiField.from_ui_text("支撑位"), out value))
                    {
                        lowerPrice = value.ValueAs<double>();
                        lowerY = drawline_instance.get_instance()._Widget.get_point_y_from_price(lowerPrice);
                    }
                    else
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                        return;
                    }

                    ratio = drawline_instance.get_instance()._Widget.get_point_y_from_price(lowerPrice);

                    if (target.TryGetValue(IwencaiField.from_ui_text("压力位"), out value))
                    {
                        upperPrice = value.ValueAs<double>();
                        drawline_instance.get_instance()._Widget.get_point_y_from_price(upperPrice);
                    }
                    else
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                        return;
                    }

                    if (double.IsNaN(lowerPrice) || double.IsNaN(upperPrice))
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                        return;
                    }

                    //开始画线
                    double max_line_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(upperPrice);
                    double min_line_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(lowerPrice);
                    double top_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(upperPrice);

                    // Both ends share the plot area's horizontal center: with Left 40 and Right
                    // 840 the line sits at x 440, running from the support price's y to the
                    // resistance price's y.
                    Point pos_end = new Point((chartPaintArea.Left + chartPaintArea.Right) / 2, top_y);
                    GraphicsChengYaAnalysis g = new GraphicsChengYaAnalysis(new Point((chartPaintArea.Left + chartPaintArea.Right) / 2, min_line_y),
                                                                            pos_end,
                                                                            drawingCanvas.LineWidth,
                                                                            DrawingCanvas_instance.get_instance().ObjectColor,
                                                                            0, 1, true, true);
                    AddNewObject(drawingCanvas, g, false);

                    // The prices are stored on the shape after it is added, then _is_delete_line
                    // is set and the drawings are saved for the current security and period.
                    g.d_start = lowerPrice;
                    g.d_end = upperPrice;

                    drawline_instance.get_instance()._is_delete_line = true;


                    drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),
                       drawline_instance.get_instance().get_cur_period());

                    // If the resistance y lies above the plot area's top or the support y below
                    // its bottom, the candles are zoomed via zoom_kline instead of redrawing just
                    // the shape.
                    if (max_line_y < chartPaintArea.Top
                        || min_line_y > chartPaintArea.Bottom
                        )
                    {
                        drawline_instance.get_instance()._Widget.zoom_kline();
                    }
                    else
                    {
                        g.RefreshDrawing();
                    }

                    // Records that this automatic line was requested for the widget.
                    drawline_instance.get_instance()._Widget.list_auto_drawline_has_requested.Add(ToolType.ChengYa_Analysis);
                }
                catch (System.Exception)
                {
                    drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                }

            });
        }




        /// <summary>
        /// Only the day period passes; then A-share markets need forward-adjusted prices while
        /// index markets pass with any adjustment, e.g. a Shenzhen A-share without forward
        /// adjustment gets the tip and no request.
        /// </summary>
        public override void Add_Atuo_DrawLine(DrawingCanvas drawingCanvas)
        {
            int groupid = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(groupid);


            if (drawline_instance.get_instance().get_cur_period() != Periods.day)
            {
                drawline_instance.get_instance()._Widget.show_error_tip("目前只支持(沪深市场)前复权日线下的自动画线，\r\n          可以通过右键进行复权状态的更改。");
                return;
            }

            Security sec = drawline_instance.get_instance()._Widget.Security;

            bool isAStock = sec.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk);
            bool isIndex = sec.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex);

            if (!(isAStock && info.right_opt.Status == RightStatus.Forward) && !isIndex)
            {
                drawline_instance.get_instance()._Widget.show_error_tip("目前只支持(沪深市场)前复权日线下的自动画线，\r\n          可以通过右键进行复权状态的更改。");
                return;
            }

            // Acts as a toggle: an existing line of this type is removed and the deletion saved
            // instead of requesting data; returning right after Remove stops the loop over the
            // changed list.
            foreach (var obj in drawingCanvas.GraphicsList)
            {
                if (obj is GraphicsChengYaAnalysis)
                {
                    drawingCanvas.GraphicsList.Remove(obj);
                    drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
                    return;
                }
            }


            request_line_data(drawingCanvas);
        }



        /// <summary>
        /// Mouse input and Add_Griphics are ignored; the shape is created only through
        /// Add_Atuo_DrawLine.
        /// </summary>
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
        }

        public override void Add_Griphics(DrawingCanvas drawingCanvas, basic_drawing_data data)
        {
        }
    }
}
