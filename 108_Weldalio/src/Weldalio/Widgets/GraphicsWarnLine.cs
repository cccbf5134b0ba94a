/*
 * Draws a dashed horizontal line across the main chart's plot area at a price level and ties it to
 * one stock-warn entry held by WarnController. A line made from a chart point creates its warn in
 * AddWaring, which fetches the latest price and picks the condition type from whether the line
 * sits above or below it; a line made from an existing WarnData converts that warn's price to a Y
 * position. Dragging moves the line and shows a tip with the rounded price, UpdateWarnMessage
 * writes the price back and restarts the data feed, and DelWarnMessage removes the warn. Contains
 * tracks hover enter and leave to show or hide the warn tip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Extension;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Sdk.StockWarn;
// The line's warn is the stock-warn controller's (WarnController): its condition types, states and
// bell notices.
using WarnData = Weldalio.Sdk.StockWarn.WarnData;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using WarnStatus = Weldalio.Sdk.Warn.WarnStatus;
using AlertEventArgs = Weldalio.Sdk.StockWarn.AlertEventArgs;
using ImageType = Weldalio.Context.Misc.ImageType;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;

namespace Weldalio.Widgets
{
    public class GraphicsWarnLine : GraphicsBase
    {
        #region 属性

        /// <summary>
        /// Only Y matters: it is the price level, and drawing ignores X.
        /// </summary>
        protected Point lineStart;                                   // 起点
        /// <summary>
        /// Y at the last save; UpdateWarnMessage compares against it to skip a save when a drag
        /// ended where it started.
        /// </summary>
        private double _preY;
        public WarnData _warnData;
        /// <summary>
        /// Last hit-test result, so Contains calls showWarnTip only on transitions rather than on
        /// every mouse move.
        /// </summary>
        private bool _preContain;
        public override void MoveLineWhenPush(double offset)
        {
        }
        /// <summary>
        /// Filled by GetLastPrice from the quote's security name and passed into a new WarnData;
        /// empty until a quote has arrived.
        /// </summary>
        private string codename = "";
        public GraphicsWarnLine(Point start, double lineWidth, Color objectColor, int fuquan_state, int version, WarnType warnType = WarnType.GJSZ)
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            lineStart = start;
            
            _preY = lineStart.Y;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
             
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 103;
            Name = "预警线";
            RefreshDrawing();
            // AddWaring is async and not awaited, so the constructor returns with _warnData still
            // null until it finishes; GetHandleCursor checks for that null.
            AddWaring();
        }
        //新增拖拽预警线的方式start
        public GraphicsWarnLine(WarnData warnData,double lineWidth, Color objectColor, int fuquan_state, int version)
        {
            this._warnData = warnData;
            // A failed parse leaves value at 0, so the line is placed at the Y that price 0 maps
            // to.
            Double.TryParse(warnData.value, out double value);
            var y = drawline_instance.get_instance()._Widget.get_point_y_from_price(value);//计算y
            // X is set to -1 because only Y is used by every geometry in this class.
            lineStart = new Point(-1, y);
            _preY = lineStart.Y;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;

            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 103;
            Name = "预警线";
            RefreshDrawing();
            // Starts in the tip state that Contains also uses when the pointer leaves the line.
            drawline_instance.get_instance()._Widget.showWarnTip(false, warnData,false, 0);
        }
        //新增拖拽预警线的方式end
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");

            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
             
            Point p1 = new Point(plot_area.Left, lineStart.Y);
            Point p2 = new Point(plot_area.Right, lineStart.Y);
            
            // Colour is fixed and ignores graphicsObjectColor; the dash pattern 3,3 is in
            // multiples of pen thickness, so dash and gap each equal three line widths.
            var color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0096FF"));
            var myDashStyle = new DashStyle
            {
                Offset = 0,
                Dashes = new DoubleCollection(),
            };
            myDashStyle.Dashes.Add(3);
            myDashStyle.Dashes.Add(3);
            var geo = new LineGeometry(p1, p2);
            // Passing the brush as fill has no visible effect, because a line geometry encloses no
            // area.
            drawingContext.DrawGeometry(color, Factory.CreateFrozenPen(color, graphicsLineWidth, myDashStyle), geo);
            base.Draw(drawingContext);
        }
        
        #endregion

        #region GraphicsBase 实现
        /// <summary>
        /// With no handles, MakeHitTest's handle loop never runs and the line can only be grabbed
        /// by its body.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 0;
            }
        }

        public override bool Contains(Point point,bool show_tip=false)
        {
            if(!before_contains(point))
                   return false;
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
          
            Point p1 = new Point(plot_area.Left, lineStart.Y);
            Point p2 = new Point(plot_area.Right, lineStart.Y);
            // Hit width is a fixed 5 here, while IntersectsWith uses LineHitTestWidth.
            var isHit = new LineGeometry(p1, p2)
                .StrokeContains(Factory.CreateFrozenPen(Brushes.Black, 5), point);

            // On entering, the tip is shown for this line's warn; on leaving, it is hidden.
            if (isHit != this._preContain)
            {
                if (isHit)                                                                          // 进入
                {
                    // 转换为价格
                    double price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    drawline_instance.get_instance()._Widget.showWarnTip(true, this._warnData, false, 0);
                     
                }
                else
                {
                     
                    // 转换为价格
                    double price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    drawline_instance.get_instance()._Widget.showWarnTip(false, this._warnData, false, 0);
             
                }
            }
            this._preContain = isHit;
            return isHit;

        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsWarnLine(this);
        }

        public override Point GetHandle(int handleNumber)
        {
            return new Point();
        }

        public override Cursor GetHandleCursor(int type)
        {
            Cursor ret = HelperFunctions.DefaultCursor;
            // Before AddWaring has finished, no warn is attached and the default cursor is kept.
            if (_warnData == null)
                return ret;
            if (DrawLineTools_instance.instance.LockWarningLine || _warnData.WarnStatus == WarnStatus.Deleted)
            {
                return ret;
            }
            // Type 0 gives the hover hand and type 1 the grab hand, each built from a resource on
            // every call; other values keep the default.
            if (type == 0)//悬停
            {
                ret = new Cursor(new System.IO.MemoryStream(Module.Charting.Resource.hand));
            }
            else if(type == 1)
            {
                ret = new Cursor(new System.IO.MemoryStream(Module.Charting.Resource.handgrab));
            }
            return ret;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
         
            Point p1 = new Point(plot_area.Left, lineStart.Y);
            Point p2 = new Point(plot_area.Right, lineStart.Y);
            LineGeometry myLine = new LineGeometry(p1, p2);
            PathGeometry myPath = myLine.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            
            PathGeometry c = Geometry.Combine(rg, myPath, GeometryCombineMode.Intersect, null);
            return !c.IsEmpty();
        }

        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
                }
            }
            if (Contains(point))
                return 0;
            return -1;
        }

        public override void Move(double deltaX, double deltaY)
        {
            // Locked warn lines and deleted warns ignore drags entirely.
            if (DrawLineTools_instance.instance.LockWarningLine)
            {
                return;
            }
            if (this._warnData.WarnStatus == WarnStatus.Deleted)
            {
                return;
            }
            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            RefreshDrawing();
            // The tip shows the price the new Y maps to, rounded by GetWarnPrice, but _warnData
            // itself is only updated later by UpdateWarnMessage.
            drawline_instance.get_instance()._Widget.showWarnTip(true, this._warnData, true, GetWarnPrice());
        }
         
        public override void MoveHandleTo(Point point, int handleNumber)
        {
             
        }
        #endregion

        #region 右键菜单设置
        /// <summary>
        /// Opens the warn context menu for this line's own warn entry.
        /// </summary>
        public void MouseRightDown()
        {
            drawline_instance.get_instance()._Widget.ShowWarnMenu(this._warnData);
        }


        // 根据point获取预警线数据
        private double GetWarnPrice()
        {
            Security seccurity = drawline_instance.get_instance().get_cur_security();
            // A parse failure yields 0. For example, if Y maps to "12.3456" and the security has 2
            // decimals, the result is 12.35.
            double.TryParse( drawline_instance.get_instance()._Widget.get_y_price_from_point_to_string(lineStart.Y),out double warnPrice);
            int dec = (int)collection_profile.GetCodeDecimal(seccurity);
            warnPrice = Math.Round(warnPrice, dec);
            return warnPrice;
        }

        // 画预警线时添加预警
        public async void AddWaring()
        {
            // Without a valid security no warn is created and _warnData stays null.
            Security curSeccurity = drawline_instance.get_instance().get_cur_security();
            if (Security.IsNullOrBad(curSeccurity))
            {
                return;
            }
            double latest = await GetLastPrice();
            // A latest price of 0 counts as no quote, so nothing is registered.
            if (latest == 0)
            {
                return;
            }
            double warnPrice = GetWarnPrice();
            // A line above the latest price gets GJSZ, at or below gets GJXD; with latest 10.00, a
            // line at 10.50 is GJSZ and one at 10.00 is GJXD.
            WarnType warnType = latest < warnPrice ? WarnType.GJSZ : WarnType.GJXD;
            WarnData warnData = new WarnData(curSeccurity, this.codename,warnType, warnPrice.ToString(), WarnController.Instance.LastWarnMode);
            // New alerts go to the front of the list, as the create widget adds them.
            WarnController.Instance.AddWarnDataList.Insert(0, warnData);//获取预警线数据存入集合中
            // The warn is registered and refreshed, WarnTriggered is raised and the list saved,
            // and only then is it attached to this line.
            WarnController.Instance.AddSeccurityListItem(curSeccurity);
            await WarnController.Instance.DataRefresh();
            WarnController.Instance.WarnTriggered?.Invoke(new AlertEventArgs(curSeccurity, ImageType.sf));
            WarnController.Instance.SerializeWarnDataJson();
            _warnData = warnData;
            drawline_instance.get_instance()._Widget.showWarnTip(true, this._warnData, false, 0);
        }

        // 获取当前价格判断预警性质
        public async void UpdateWarnMessage(Boolean isMoved = false)
        {
            // A drag whose Y equals the last saved Y returns early; calls with isMoved false
            // always proceed.
            if (_preY == this.lineStart.Y & isMoved) return; // 移动后位置没有变化的话 return
            if (Security.IsNullOrBad(drawline_instance.get_instance().get_cur_security()))
            {
                return;
            }
            double.TryParse(_warnData.value, out double warnPrice);
            // A moved line takes its price from the current Y, otherwise the stored warn value is
            // kept.
            warnPrice = isMoved ? GetWarnPrice():warnPrice;
            double latest = await GetLastPrice();
            if (latest == 0)
            {
                return;
            }
            WarnType warnType = latest < warnPrice ? WarnType.GJSZ : WarnType.GJXD;
            // Any save opens the warn again, which also clears a Deleted status.
            _warnData.WarnStatus = WarnStatus.Open;
            _warnData.UpdateWarnData(_warnData.Security, _warnData.CodeName, warnType, warnPrice.ToString());
            WarnController.Instance.SerializeWarnDataJson();
            // The feed restarts after the JSON save, so it runs with the updated condition.
            await WarnController.Instance.ReStartDataFeed();
            if(!isMoved)
            {
                // 更新拖拽预警线位置
                this.lineStart.Y = drawline_instance.get_instance()._Widget.get_point_y_from_price(warnPrice);
                RefreshDrawing();
            }
            // Records the saved Y for the next comparison at the top of this method.
            _preY = lineStart.Y;
            drawline_instance.get_instance()._Widget.showWarnTip(isMoved, this._warnData, false, 0);
        } 
        
        // 删除预警
        public void DelWarnMessage()
        {
            // With an empty warn list, nothing is removed, popped or saved.
            if (WarnController.Instance.AddWarnDataList.Count <= 0)
            {
                return;
            }
            // The warn is removed locally first, then its pop-up, then the list is saved without
            // it.
            WarnController.Instance.RemoveLocalWarn(_warnData);
            drawline_instance.get_instance()._Widget.DelWarnPop(_warnData);
            WarnController.Instance.SerializeWarnDataJson();
        }
        // 获取实时行情
        private async Task<double> GetLastPrice()
        {
            double latest = 0;
            Security curSeccurity = drawline_instance.get_instance().get_cur_security();
            if (Security.IsNullOrBad(curSeccurity))
            {
                return latest;
            }
            // Only the name and the latest price are requested for the current security.
            HashSet<QuoteField> all_pre_fields = new HashSet<QuoteField>() { QuoteFields.security_name, QuoteFields.latest };
            var i = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { curSeccurity }, all_pre_fields);
            var res = new RealtimeReplyDataWithCache(i, new List<Security>() { curSeccurity }, all_pre_fields);
            // A reply without this security returns 0, which callers treat as no price.
            if (!res.Data.ContainsKey(curSeccurity) || res.Data.Count <= 0)
            {
                return latest;
            }
            if (res.Data[curSeccurity].ContainsKey(QuoteFields.security_name))
            {
                // Updates codename as a side effect, which AddWaring then passes to the new
                // WarnData.
                this.codename = res.Data[curSeccurity][QuoteFields.security_name].ValueAsString();
            }
            if (res.Data[curSeccurity].ContainsKey(QuoteFields.latest))
            {
                // If the reply has a name but no latest field, the result stays 0.
                latest = res.Data[curSeccurity][QuoteFields.latest].ValueAsDouble();
            }
            return latest;
        }
        #endregion
    }
}
