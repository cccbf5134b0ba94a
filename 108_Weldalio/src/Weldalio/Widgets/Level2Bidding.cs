/*
 * Builds the WPF rows of a level-2 widget. BidPanle and IndexPanle each show one price level's
 * price and volume, with a scale bar or a large-order marker that opens that price's detail.
 * OrderPanel shows one order or cancel record, filled by SetOrderData or SetChedanData. When a row
 * needs its status, OtherDataRequestAsync asks the data center for the order's detail. InitOther
 * then parses the JSON reply, caches the totals on the row's BidData on the UI thread and writes a
 * status remark through GetOtherStr. If ShowTrackWindow started the request, the IsDoubleClick
 * flag makes the reply also fill the shared track window in BidData.mainPanel through GetTip, and
 * a failure clears that window.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using Weldalio.Core;
using System.Collections.Generic;
using IList = System.Collections.IList;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using Weldalio.UI;
using System.Windows;
using System.Threading.Tasks;
using System.Text.Json;
using System.Linq;
using System.Windows.Input;
using Weldalio.LayoutManager.Interface;


namespace Weldalio.Widgets
{
    /// <summary>
    /// Module entry for the widget: it reports the Level2Bidding key, and CreateWidget builds a
    /// Level2BiddingWidget bound to this module.
    /// </summary>
    public class Level2BiddingModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.Level2Bidding;
            }
        }

        public override Widget CreateWidget()
        {
            return new Level2BiddingWidget(this);
        }
    }

    /// <summary>
    /// One price row: price on the left, volume on the right and a scale bar filling the middle.
    /// SetData fills it, and SetProgressBarValue sizes the bar against a maximum the caller
    /// supplies.
    /// </summary>
    public class BidPanle : UserControl
    {
        public TextLabel PriceLab;
        public TextLabel VolumeLab;
        public ProgressBar ScaleBar;
        /// <summary>
        /// Copy of the last data passed to SetData, read by SetProgressBarValue; Clear resets it to
        /// an empty BidData.
        /// </summary>
        private BidData Data;

        public BidPanle()
        {
            this.PriceLab = new TextLabel() { TextPadding = new Thickness(0, 0, 0, 0) };
            this.PriceLab.Width = 50;
            this.PriceLab.TextAlignment = TextAlignment.Right;
            VolumeLab = new TextLabel() { TextPadding = new Thickness(0, 0, 4, 0) };
            VolumeLab.Width = 50;
            VolumeLab.TextAlignment = TextAlignment.Right;
            ScaleBar = new ProgressBar()
            {
                Maximum = 100,
                Value = 0,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 10,
                Margin = new Thickness(10, 0, 10, 0),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            Data = new BidData();
            this.PriceLab.FontSize = Theme.Fonts.Smaller;
            this.VolumeLab.FontSize = Theme.Fonts.Smaller;
            this.ScaleBar.SetResourceReference(StyleProperty, "WeldalioProgressBar");
            this.ScaleBar.BorderThickness = ThickNessHelper.zero;
            this.ScaleBar.SetBackgroundKey(BrushKeys.F2);
            VolumeLab.Text = "--";
            PriceLab.Text = "--";
            VolumeLab.HorizontalContentAlignment = HorizontalAlignment.Right;
            this.VolumeLab.text.SetForegroundKey(BrushKeys.DataFieldValue);
            DockPanel dp = new DockPanel();
            dp.AddChild(PriceLab, Dock.Left);
            dp.AddChild(VolumeLab, Dock.Right);
            // Added last and without a dock, so with the DockPanel's default last-child fill the
            // bar takes the space between the two labels.
            dp.Children.Add(ScaleBar);
            this.Content = dp;
        }

        public void SetData(BidData data, string brushkey, Weldalio.Sdk.bid_count_show_type bidCountShowType = Weldalio.Sdk.bid_count_show_type.count)
        {
            // Decimals come from the code profile of the global Helpers._Security, or 2 when it is
            // null or bad; 3 decimals give "F3", so 10.5 shows as 10.500.
            uint DataDecimal = (Security.IsNullOrBad(Helpers._Security) ? 2 : collection_profile.GetCodeDecimal(Helpers._Security));
            PriceLab.Text = data.Price.ToString("F" + DataDecimal);
            if (bidCountShowType == Weldalio.Sdk.bid_count_show_type.BidCost)
            {
                // BidCost mode shows price × volume × shares per unit, e.g. 10.5 × 3 × 100 = 3150,
                // formatted by FieldTextConverter.
                string showtext = FieldTextConverter.Convert(FieldDataType.Double, data.Price * data.Volume * Helpers._Security.Market.Info.ShareCountPerUnit);
                VolumeLab.Text = showtext;
            }
            else
            {
                VolumeLab.Text = data.Volume.ToString();
            }
            this.ScaleBar.SetForegroundKey(brushkey);
            PriceLab.text.SetForegroundKey(brushkey);
            // Stored as a new BidData built from data, so SetProgressBarValue works from the
            // volume shown here.
            Data = new BidData(data);
        }

        public void SetProgressBarValue(double MaxValue)
        {
            // A zero maximum leaves the bar as it was instead of dividing by zero.
            if (MaxValue == 0)
                return;
            double value = Data.Volume / MaxValue;
            // The bar's Maximum is 100, so the ratio becomes a percentage: a volume of 300 against
            // a maximum of 1200 sets the value to 25.
            ScaleBar.Value = value * 100;
        }

        public void Clear()
        {
            PriceLab.Text = "--";
            PriceLab.text.SetForegroundKey(BrushKeys.C2);
            VolumeLab.Text = "--";
            ScaleBar.Value = 0;
            Data = new BidData();
        }

    }

    /// <summary>
    /// Row for one level of the buy or sell side: level number, price, volume and a small marker
    /// for large volume.
    /// </summary>
    public class IndexPanle : UserControl
    {
        public TextLabel IndexLab;
        public TextLabel PriceLab;
        public TextLabel VolumeLab;
        public QuoteField PanleField { get; set; }

        private Label lb;
        private WeldalioRoundButton ellipse;
        private int _index;
        /// <summary>
        /// Setting Index also writes the number into IndexLab.
        /// </summary>
        public int Index
        {
            get => _index;
            set
            {
                IndexLab.Text = value.ToString();
                _index = value;
            }
        }

        /// <summary>
        /// Side chosen at construction; it picks the marker brush and is passed to the detail
        /// window on click.
        /// </summary>
        private readonly EntrustType type;

        /// <summary>
        /// One price level of a side: its level number, price, volume and the large-order marker,
        /// whose click opens that price's order detail (Level2Window).
        /// </summary>
        public IndexPanle(EntrustType type)
        {
            this.type = type;
            IndexLab = new TextLabel() { Width = 20, TextAlignment = TextAlignment.Left };
            PriceLab = new TextLabel() { Width = 50, TextAlignment = TextAlignment.Right };
            VolumeLab = new TextLabel() { TextPadding = new Thickness(0, 0, 4, 0), TextAlignment = TextAlignment.Right };
            IndexLab.FontSize = PriceLab.FontSize = VolumeLab.FontSize = Theme.Fonts.Smaller;
            IndexLab.text.SetForegroundKey(BrushKeys.C2);
            VolumeLab.text.SetForegroundKey(BrushKeys.DataFieldValue);
            ellipse = new WeldalioRoundButton() { Width = 8, Height = 8, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
            // Buy rows use Red3 and every other side Green3; the click handler makes the same
            // choice for the detail window's colour.
            ellipse.SetResourceReference(BackgroundProperty, type == EntrustType.Buy ? BrushKeys.Red3 : BrushKeys.Green3);
            // The click is handled on the wrapping Label, whose 2-pixel side padding widens the
            // hit area around the 8×8 marker.
            lb = new Label() { Content = ellipse, Padding = new Thickness(2, 0, 2, 0), Cursor = Cursors.Hand };
            lb.PreviewMouseLeftButtonDown += Lb_PreviewMouseLeftButtonDown;
            DockPanel dp = new DockPanel();
            dp.AddChild(IndexLab, Dock.Left);
            dp.AddChild(PriceLab, Dock.Left);
            dp.AddChild(lb, Dock.Right);
            dp.Children.Add(VolumeLab);
            Content = dp;
            // Starts with "--" placeholders; the marker starts collapsed from its initializer.
            Clear();
        }
        private void Lb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks do nothing while the marker is hidden, that is, while the level's volume is
            // not large.
            if (ellipse.Visibility != Visibility.Visible)
            {
                return;
            }
            //特殊处理，获取大单余额框的左上角坐标点
            var point = ellipse.TranslatePoint(new Point(0, 0), this);
            //转换为相对屏幕的坐标点
            point = PointToScreen(point);
            //向右偏移一个大单余额框的宽度
            point.X += ellipse.Width;
            double price;
            // SetData leaves the level price in Tag only while the marker is shown; any other Tag
            // ends the click.
            if (ellipse.Tag is double)
            {
                price = (double)ellipse.Tag;
            }
            else
            {
                return;
            }
            string showcolor = (int)this.type == (int)EntrustType.Buy ? BrushKeys.Red3 : BrushKeys.Green3;
            // Hands the side, price, colour and screen point to
            // Level2Window.GetLevel2WindowAndShowDetail for the global security.
            Level2Window.GetLevel2WindowAndShowDetail(this, Helpers._Security, type, price, showcolor, point);
        }

        public void SetData(double price, double volume, string brushkey, Weldalio.Sdk.bid_count_show_type bidCountShowType = Weldalio.Sdk.bid_count_show_type.count, double firstgearprice = -1)
        {
            // 价格
            if (!double.IsNaN(price))
            {
                uint DataDecimal = (Security.IsNullOrBad(Helpers._Security) ? 2 : collection_profile.GetCodeDecimal(Helpers._Security));
                this.PriceLab.Text = price.ToString("F" + DataDecimal);
                this.PriceLab.SetForegroundKey(brushkey);
            }
            else
            {
                this.PriceLab.SetForegroundKey(BrushKeys.C2);
                this.PriceLab.Text = "--";
            }
            // The brush key is kept on PriceLab.Tag even when the price is NaN and drawn in C2.
            PriceLab.Tag = brushkey;
            // 余额
            if (!double.IsNaN(volume))
            {
                if (bidCountShowType == Weldalio.Sdk.bid_count_show_type.BidCost)
                {
                    // -1 is the default meaning no first-level price was passed, and then the
                    // row's own price is used; with firstgearprice 10.2 and volume 5000 the text
                    // is 51000, whatever this row's price is.
                    if (firstgearprice != -1)
                    {
                        string showtext = FieldTextConverter.Convert(FieldDataType.Double, firstgearprice * volume);
                        this.VolumeLab.Text = showtext;
                    }
                    else
                    {
                        string showtext = FieldTextConverter.Convert(FieldDataType.Double, price * volume);
                        this.VolumeLab.Text = showtext;
                    }

                }
                else
                {
                    // Count mode shows volume in units, rounded by F0: 12345 shares at 100 per
                    // unit gives 123.45, shown as "123".
                    double count = volume / Helpers._Security.Market.Info.ShareCountPerUnit;

                    this.VolumeLab.Text = count.ToString("F0");
                }

            }
            else
            {
                this.VolumeLab.Text = "--";
            }

            // A volume above 20000 marks the level as large; a NaN volume compares false and hides
            // the marker.
            bool showbigbid = volume > 20000;
            this.ellipse.Visibility = (showbigbid && !double.IsNaN(price)) ? Visibility.Visible : Visibility.Collapsed;
            // The price goes into the marker's Tag for the click handler; the Tag is null whenever
            // the marker is hidden.
            this.ellipse.Tag = (showbigbid && !double.IsNaN(price)) ? price : null;
        }

        /// <summary>
        /// Resets only the price and volume texts; the marker keeps its state until the next
        /// SetData.
        /// </summary>
        public void Clear()
        {
            this.PriceLab.SetForegroundKey(BrushKeys.C2);
            this.PriceLab.Text = "--";
            this.VolumeLab.Text = "--";
        }

    }

    /// <summary>
    /// A value paired with its brush key; SetOrderData and SetChedanData set it as the Tag of an
    /// OrderPanel's CountLab and MoneyLab.
    /// </summary>
    public class OrderPanelTagInfo
    {
        public double Value { get; set; }
        public string BrushKey { get; set; }
        public OrderPanelTagInfo(double value, string key)
        {
            Value = value;
            BrushKey = key;
        }
    }

    /// <summary>
    /// Row of the order or cancel list. SetOrderData replaces Data and DataSec and ClearAll resets
    /// them. The detail request, its parsing and the track window all read them.
    /// </summary>
    public class OrderPanel : UserControl
    {
        public DockPanel MainPanel;
        private readonly Grid moneyLabGrid;
        private BidData Data;
        public TextLabel TimeLab;
        public TextLabel OrLab;
        public TextLabel PriceLab;
        public TextLabel CountLab;
        public TextLabel MoneyLab;
        public TextLabel OtherLab;
        private ProgressBarLine LineLab;
        /// <summary>
        /// Security of the current row; it is Security.BadSecurity when the row is empty, which
        /// stops both the detail request and the track window.
        /// </summary>
        private Security DataSec;
        public bool IsFocus { get; set; }

        public int Index { get; set; }
        private const int offsetY = 4;

        /// <summary>
        /// One row of the order (WeiTuo) or cancel (CheDan) list: time, direction, price, volume,
        /// money and remark columns sized in proportion, the first five at 1.5/1/1.25/1.25/1.5
        /// parts and the remark column at what is left of ratio (the plug-in's width share of a
        /// list column). An order row draws its fill line (LineLab) under the money.
        /// </summary>
        public OrderPanel(double fontSize, WrapModes mode, double ratio)
        {
            TimeLab = NewColumnLabel(fontSize, TextAlignment.Left);
            OrLab = NewColumnLabel(fontSize, TextAlignment.Left);
            PriceLab = NewColumnLabel(fontSize, TextAlignment.Right);
            CountLab = NewColumnLabel(fontSize, TextAlignment.Right);
            MoneyLab = NewColumnLabel(fontSize, TextAlignment.Right);
            OtherLab = NewColumnLabel(fontSize, TextAlignment.Right);
            LineLab = new ProgressBarLine
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 4, 1),
                Visibility = mode == WrapModes.CheDan ? Visibility.Collapsed : Visibility.Visible
            };
            moneyLabGrid = new Grid();
            moneyLabGrid.Children.Add(MoneyLab);
            // Added after MoneyLab, so the line draws over the bottom of the money cell,
            // right-aligned with a 4-pixel right margin.
            moneyLabGrid.Children.Add(LineLab);
            // SetOrderData drops the money's decimals when its column is narrower than 60.
            moneyLabGrid.SizeChanged += (sender, e) => MoneyLab.Width = e.NewSize.Width;

            double[] parts = { 1.5, 1, 1.25, 1.25, 1.5 };
            UIElement[] cells = { TimeLab, OrLab, PriceLab, CountLab, moneyLabGrid, OtherLab };
            Grid row = new Grid();
            for (int i = 0; i < cells.Length; i++)
            {
                // Columns past the five fixed parts take ratio minus their 6.5 total, never less
                // than 1: ratio 8 gives the remark column 1.5 stars, ratio 6 gives it 1.
                double part = i < parts.Length ? parts[i] : Math.Max(1, ratio - parts.Sum());
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(part, GridUnitType.Star) });
                Grid.SetColumn(cells[i], i);
                row.Children.Add(cells[i]);
            }
            MainPanel = new DockPanel();
            MainPanel.Children.Add(row);
            Content = MainPanel;
            Data = new BidData();
            DataSec = Security.BadSecurity;
        }

        private static TextLabel NewColumnLabel(double fontSize, TextAlignment alignment)
        {
            return new TextLabel
            {
                FontSize = fontSize,
                TextAlignment = alignment,
                TextPadding = new Thickness(2, 0, 2, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        /// <summary>
        /// Binds the row to an order. It stores sec and data for the later detail request, fills
        /// the columns and colours them by the brush key GetOrderStr returns through type, then
        /// shows any cached remark. bidPrice1 and askPrice1 are used only when IsShowCuoHe puts
        /// GetCuoHeStr's text before the direction.
        /// </summary>
        public void SetOrderData(Security sec, BidData data, double preClose, double upperLim, double lowerLim, double bidPrice1, double askPrice1, bool IsShowCuoHe)
        {
            DataSec = sec;
            Data = data;
            this.TimeLab.Text = data.Time.ToString("HH:mm:ss");
            string type = BrushKeys.DataFieldValue;
            string order = BidData.GetOrderStr(data, out type);
            if (IsShowCuoHe)
            {
                var cuohe = BidData.GetCuoHeStr(data, bidPrice1, askPrice1);
                OrLab.Text = cuohe + order;
            }
            else
            {
                OrLab.Text = order;
            }

            CountLab.Text = data.Volume.ToString();
            // The money loses its decimals when MoneyLab is narrower than 60; its width follows
            // the grid cell through the SizeChanged handler.
            MoneyLab.Text = BidData.StringNumber(data.Money, MoneyLab.Width < 60 ? 0 : 2);

            MoneyLab.SetForegroundKey(type);
            MoneyLab.SetForegroundKey(type);
            OrLab.SetForegroundKey(type);
            CountLab.SetForegroundKey(type);
            // The tags pair each value with the same brush key used for the text.
            OrderPanelTagInfo vInf = new OrderPanelTagInfo(data.Volume, type);
            CountLab.Tag = vInf;
            OrderPanelTagInfo moneyInf = new OrderPanelTagInfo(data.Money, type);
            MoneyLab.Tag = moneyInf;

            PriceLab.SetForegroundKey(BidData.GetBrushKey(data.Price, preClose));
            string price = BidData.GetZDTStr(data.Price, upperLim, lowerLim);
            // Decimals come from DataSec's code profile, or 2 when it is bad; the prefix from
            // GetZDTStr is placed before the number.
            uint DataDecimal = (Security.IsNullOrBad(DataSec) ? 2 : collection_profile.GetCodeDecimal(DataSec));
            this.PriceLab.Text = price + data.Price.ToString("F" + DataDecimal);
            // Either market-order flag in Volclass replaces the price and money texts and marks
            // data as a market-price order.
            if ((Data.Volclass & OrderWeiTuoMarket) > 0 || (Data.Volclass & OrderWeiTuoBest) > 0)
            {
                data.IsMarketPrice = true;
                this.PriceLab.Text = "市价";
                this.MoneyLab.Text = "市价委托";
            }
            // 备注
            if (Data.HasRemarks || Data.HasRequested)
            {
                // Rebuilds the remark from the volumes an earlier detail reply cached; without
                // one, the column stays blank until a request fills it.
                InitRemarks();
            }
            else
            {
                OtherLab.Text = "";
            }

        }
        /// <summary>
        /// Set when ShowTrackWindow starts a request, so that InitOther also calls GetTip.
        /// InitOther's finally, ClearAfterFailedRequest and GetTip clear it.
        /// </summary>
        private bool IsDoubleClick = false;
        public void ShowTrackWindow(IDockingWidget widget, Point OffestPoint)
        {
            // Without an order number or a valid security there is nothing to request, so the
            // window is not opened either.
            if (Data.OrderNumb == 0 || Security.IsNullOrBad(DataSec))
            {
                return;
            }
            IsDoubleClick = true;
            // The request runs in the background. On a fault, the continuation reads t.Exception
            // so the exception counts as observed, then clears the track window on the UI thread.
            OtherDataRequestAsync().ContinueWith(t =>
            {
                _ = t.Exception;
                base.Dispatcher.Invoke(ClearAfterFailedRequest);
            }, TaskContinuationOptions.OnlyOnFaulted);
            // The window opens at once with the row's current data; GetTip fills its panels later,
            // when the reply arrives.
            BidData.ShowTrackWindow(widget, OffestPoint, Data, (int)DataSec.Market.Info.ShareCountPerUnit);
        }


        /// <summary>
        /// Fills the row for a cancel record: TimeLab shows the cancel time and the remark column
        /// the original order time. The caller passes the decimals instead of taking them from a
        /// security, and Data and DataSec stay unchanged.
        /// </summary>
        public void SetChedanData(BidData data, double preclose, uint decimaldigits, double upperLim, double lowerLim)
        {
            TimeLab.Text = data.CheDanTime.ToString("HH:mm:ss");
            string type = BrushKeys.DataFieldValue;
            OrLab.Text = BidData.GetCheDanStr(data, out type);
            CountLab.Text = data.Volume.ToString();
            CountLab.Tag = data.Volume;
            MoneyLab.Text = BidData.StringNumber(data.Money, 2);
            MoneyLab.Tag = data.Money;
            OrLab.SetForegroundKey(type);
            CountLab.SetForegroundKey(type);
            MoneyLab.SetForegroundKey(type);
            PriceLab.SetForegroundKey(BidData.GetBrushKey(data.Price, preclose));
            string price = BidData.GetZDTStr(data.Price, upperLim, lowerLim);
            this.PriceLab.Text = price + data.Price.ToString("F" + decimaldigits);
            OtherLab.Text = data.Time.ToString("HH:mm:ss");
            OrderPanelTagInfo vInf = new OrderPanelTagInfo(data.Volume, type);
            // These tags replace the plain values set above, so cancel rows end with the same
            // OrderPanelTagInfo tags as order rows.
            CountLab.Tag = vInf;
            OrderPanelTagInfo moneyInf = new OrderPanelTagInfo(data.Money, type);
            MoneyLab.Tag = moneyInf;
        }

        /// <summary>
        /// Parses a detail reply and caches its totals on Data. Only the text after the last
        /// newline and then after the last '\0' is parsed as JSON. That text needs a Ticks array
        /// and may carry Order and Cancel objects, whose Volume (and Cancel's Time) are read.
        /// </summary>
        private void InitOther(string data)
        {
            string[] bodys = data.Split('\n');
            try
            {
                using (JsonDocument previewdata = JsonDocument.Parse(bodys.Last().Split('\0').Last()))
                {
                    JsonElement root = previewdata.RootElement;
                    // 处理委托为空的逻辑
                    JsonElement orderele = root.GetProperty("Ticks");
                    int Ovolume = 0;
                    if (root.TryGetProperty("Order", out JsonElement order))
                    {
                        string volume = order.GetProperty("Volume").ToString();
                        Ovolume = BidData.String2Int(volume);
                    }
                    int Tvolume = 0;                    
                    int ActiveVolume = 0, PasstiveVolume = 0;
                    double ActiveMoney = 0, PasstiveMoney = 0;
                    List<DetailStruct> ticks_list = new List<DetailStruct>();
                    double DealTotalPrice = 0;
                    foreach (var tick in orderele.EnumerateArray())
                    {
                        DetailStruct d = new DetailStruct();
                        string volume = tick.GetProperty("Volume").ToString();
                        d.Volume = BidData.String2Int(volume);
                        Tvolume += d.Volume;
                        int cls = BidData.String2Int(tick.GetProperty("VolClass").ToString());
                        d.VolClass = cls;
                        // 这里是ms time格式，时间戳精度为每毫秒，同ShowDetailWindow
                        long t = long.Parse(tick.GetProperty("Time").ToString());
                        d.Time = Sdk.Misc.converter.to_datetime(t);
                        d.Price = double.Parse(tick.GetProperty("Price").ToString());
                        // A tick with VolClass Sell counts as active and one with Buy as passive;
                        // any other class adds only to the total and the deal money. Ticks of 300
                        // at 10.0 (Sell) and 200 at 10.1 (Buy) give active 300/3000, passive
                        // 200/2020, total 500 and deal money 5020.
                        if (cls == (int)TickType.Sell)
                        {
                            ActiveVolume += BidData.String2Int(volume);
                            ActiveMoney += BidData.String2Int(volume) * d.Price;
                        }
                        else if (cls == (int)TickType.Buy)
                        {
                            PasstiveVolume += BidData.String2Int(volume);
                            PasstiveMoney += BidData.String2Int(volume) * d.Price;
                        }
                        ticks_list.Add(d);
                        DealTotalPrice += d.Price * d.Volume;
                    }
                    int Cvolume = 0;
                    if (root.TryGetProperty("Cancel", out JsonElement cancel))
                    {
                        string volume = cancel.GetProperty("Volume").ToString();
                        Cvolume = BidData.String2Int(volume);
                        string time = cancel.GetProperty("Time").ToString();

                        // The cancel time is kept as its raw number in LongCheDanTime.
                        Data.LongCheDanTime = Int64.Parse(time);
                    }
                    // If the row has no valid security by now, for example after ClearAll, the
                    // parsed results are discarded.
                    if (Security.IsNullOrBad(DataSec))
                    {
                        return;
                    }

                    string otherstr = string.Empty;
                    // Writes to Data and the labels run synchronously on the UI thread, so they
                    // finish before the finally below resets IsDoubleClick.
                    base.Dispatcher.Invoke(() =>
                    {
                        bool IsCancelAll = GetOtherStr(Data, Tvolume, Cvolume, out otherstr);
                        // A state GetOtherStr reports as final (filled, cancelled, or part filled
                        // and part cancelled) sets HasRemarks. After that, OtherDataRequestAsync
                        // skips the row unless a double click started the request.
                        if (IsCancelAll && !Data.HasRemarks)
                        {
                            Data.HasRemarks = IsCancelAll;
                        }
                        Data.ActiveMoney = ActiveMoney;
                        Data.PasstiveMoney = PasstiveMoney;
                        Data.OringinVolume = Ovolume;
                        Data.DealMoney = DealTotalPrice;
                        Data.TickList = ticks_list;
                        Data.ActiveVolume = ActiveVolume;
                        Data.PasstiveVolume = PasstiveVolume;
                        // HasRequested lets SetOrderData rebuild the remark from these cached
                        // volumes without a new request.
                        Data.HasRequested = true;
                        Data.TicksVolume = Tvolume;
                        Data.CancelVolume = Cvolume;
                        OtherLab.Text = otherstr;
                        if (IsDoubleClick)
                        {
                            GetTip();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Any parse or format failure clears the remark and, for a double-click request,
                // the track window.
                ClearAfterFailedRequest();
            }
            finally
            {
                IsDoubleClick = false;
            }
        }

        /// <summary>
        /// Runs after a failed request, either from InitOther's catch or from ShowTrackWindow's
        /// fault continuation.
        /// </summary>
        private void ClearAfterFailedRequest()
        {
            if (IsDoubleClick)
            {
                // Only a double-click request has the shared track window waiting, so only then
                // are its TrackPanle entries cleared and CatchReqException called on
                // BidData.mainPanel.
                foreach (TrackPanle track in BidData.mainPanel.TrackWrapPanle.Children)
                {
                    track.ClearData();
                }
                BidData.mainPanel.CatchReqException();
            }
            OtherLab.Text = "";
            IsDoubleClick = false;
        }

        private void InitRemarks()
        {
            string otherstr = string.Empty;
            GetOtherStr(Data, Data.TicksVolume, Data.CancelVolume, out otherstr);
            OtherLab.Text = otherstr;
        }

        /// <summary>
        /// Focus uses the T2 background; UnFocus, or SetColor with Transparent, removes it.
        /// </summary>
        public void SetFocus()
        {
            this.SetBackgroundKey(BrushKeys.T2);
            IsFocus = true;
        }
        public void UnFocus()
        {
            this.SetBackgroundKey(BrushKeys.Transparent);
            IsFocus = false;
        }

        public void SetColor(string colorkey)
        {
            // Any key other than Transparent counts as focused.
            IsFocus = colorkey != BrushKeys.Transparent;
            this.SetBackgroundKey(colorkey);
        }

        public void ClearAll()
        {
            TimeLab.Text = "";
            OrLab.Text = "";
            PriceLab.Text = "";
            MoneyLab.Text = "";
            CountLab.Text = "";
            OtherLab.Text = "";
            // The line style returns to OrderCompleted along with the emptied texts.
            LineLab.LineStyle = ProgressBarLine.ProgressBarLineStyleEnum.OrderCompleted;
            Data = new BidData();
            DataSec = Security.BadSecurity;
        }

        /// <summary>
        /// Fetches the order detail for the current row and hands the reply text to InitOther.
        /// </summary>
        public async Task OtherDataRequestAsync()
        {
            if (Security.IsNullOrBad(DataSec))
            {
                return;
            }
            // Rows whose final status is already in HasRemarks are skipped, unless the track
            // window asked for the data.
            if (!Data.HasRemarks || IsDoubleClick)
            {
                long sendNumber = Data.OrderNumb;

                OrderDetailReplyData reply = new OrderDetailReplyData(await NewProtocol.DataCenter.RequsetOrderDetailV3(DataSec, Data.OrderNumb, ""));
                // The order number is compared before and after the await; if the row was bound to
                // another order meanwhile, the reply is dropped.
                if (sendNumber == Data.OrderNumb)
                {
                    InitOther(reply.data);
                }
            };
        }

        /// <summary>
        /// Picks the remark and the fill-line style from the fill and cancel volumes. Both are
        /// first divided by shares per unit with integer division, then compared with data.Volume;
        /// the return value is true for final states. With 100 per unit, TicksVolume 300,
        /// CancelVolume 0 and data.Volume 5, 3 &lt; 5 gives "部成" with the line at 0.6.
        /// </summary>
        public bool GetOtherStr(BidData data, int TicksVolume, int CancelVolume, out string str)// 返回值为是否cancelAll状态下，备注栏最上方显示的内容
        {
            int ShareCountPerUnit = (int)DataSec.Market.Info.ShareCountPerUnit;
            TicksVolume /= ShareCountPerUnit;
            CancelVolume /= ShareCountPerUnit;
            str = string.Empty;
            OtherLab.text.SetForegroundKey(BrushKeys.Gray8);
            LineLab.OnSell = data.isBuy;
            if (TicksVolume > 0 && TicksVolume < data.Volume && CancelVolume == 0)
            {
                str = "部成";
                LineLab.LineStyle = ProgressBarLine.ProgressBarLineStyleEnum.PartialOrderCompleted;
                LineLab.Proportion = (double)TicksVolume / data.Volume;
                return false;
            }
            else if (TicksVolume > 0 && TicksVolume == data.Volume && CancelVolume == 0)
            {
                str = "成交";
                if (data.isBuy)
                {
                    OtherLab.text.SetForegroundKey(BrushKeys.Red6);
                }
                else
                {
                    OtherLab.text.SetForegroundKey(BrushKeys.Green6);
                }
                LineLab.LineStyle = ProgressBarLine.ProgressBarLineStyleEnum.OrderCompleted;
                return true;
            }
            else if (CancelVolume > 0 && CancelVolume == data.Volume && TicksVolume == 0)
            {
                str = "撤单";
                OtherLab.text.SetForegroundKey(BrushKeys.Cyan6);
                // The cancel remark is prefixed with the order's lifetime: 2 min 30 s gives
                // "2m撤单", 45 s gives "45s撤单", and under a second there is no prefix. Minutes is
                // only the minutes component, so 1 h 5 min gives "5m".
                TimeSpan span = new TimeSpan(data.CheDanTime.Ticks - data.Time.Ticks);
                if(span.Minutes > 0)                    
                {
                    str = span.Minutes.ToString() + "m" + str;
                }
                else if(span.Seconds > 0)
                {
                    str = span.Seconds.ToString() + "s" + str;
                }
                LineLab.LineStyle = ProgressBarLine.ProgressBarLineStyleEnum.OrderCanceled;
                LineLab.Proportion = 1;
                return true;
            }
            else if (TicksVolume > 0 && TicksVolume < data.Volume && CancelVolume > 0 && CancelVolume < data.Volume)
            {
                // Partly filled and partly cancelled at once; the line shows only the filled
                // share.
                str = "部成/部撤";
                LineLab.LineStyle = ProgressBarLine.ProgressBarLineStyleEnum.PartialOrderCompletedAndCanceled;
                LineLab.Proportion = (double)TicksVolume / data.Volume;
                return true;
            }
            else
            {
                //不满足上述情况下，算作排队
                str = "排队...";
                if (data.isBuy)
                {
                    OtherLab.text.SetForegroundKey(BrushKeys.Red4);
                }
                else
                {
                    OtherLab.text.SetForegroundKey(BrushKeys.Green4);
                }
                LineLab.LineStyle = ProgressBarLine.ProgressBarLineStyleEnum.OrderInLine;
                LineLab.Proportion = 0;
                return false;
            }
        }

        /// <summary>
        /// Volclass flag bits that SetOrderData treats as market-price orders.
        /// </summary>
        const int OrderWeiTuoMarket = 0x0100;
        const int OrderWeiTuoBest = 0x0400;

        /// <summary>
        /// Fills the shared track window in BidData.mainPanel from the detail cached on Data. It
        /// builds four TrackData rows (total, filled, queued, cancelled), then sets the level2,
        /// level3 and last summaries, the arc panel and the tick table. Volumes are shown in units,
        /// converted from shares.
        /// </summary>
        private async Task GetTip()
        {            
            // 成交百分比计算取整
            int ShareCountPerUnit = (int)DataSec.Market.Info.ShareCountPerUnit;
            // Cancelled money is the order price times the cancelled shares.
            double tipDeal = Data.Price * Data.CancelVolume;
            // Below 100 original shares, units stay fractional (50 shares at 100 per unit give
            // 0.5); from 100 up, CalRealData rounds to whole units.
            if (Data.OringinVolume < 100)
            {
                // Queued is whatever is neither filled nor cancelled: 500 original, 200 filled and
                // 100 cancelled at 100 per unit gives 2 units, with money of price × 2 × 100.
                double total_ShareValue = Data.OringinVolume * 1.0 / ShareCountPerUnit, deal_ShareValue = Data.TicksVolume * 1.0 / ShareCountPerUnit, cancel_ShareValue = Data.CancelVolume * 1.0 / ShareCountPerUnit,
                    queue_ShareValue = (Data.OringinVolume - Data.TicksVolume - Data.CancelVolume) * 1.0 / ShareCountPerUnit, queue_money = Data.Price * queue_ShareValue * ShareCountPerUnit;  // 手
                var TrackList = new List<TrackData>();               
                int index = 0;
                string type = BrushKeys.C2;
                var res = BidData.GetOrderStr(Data, out type);
                TrackList.Add(new TrackData("总" + res, total_ShareValue, Data.Money));
                TrackList.Add(new TrackData("成交", deal_ShareValue, Data.DealMoney));
                TrackList.Add(new TrackData("排队", queue_ShareValue, queue_money));
                TrackList.Add(new TrackData("撤单", cancel_ShareValue, tipDeal));
                bool isbuy = Data.isBuy;
                // Panels are filled in child order from the list, indexes 0 to 3, so the wrap
                // panel must hold no more than four TrackPanle children.
                foreach (TrackPanle item in BidData.mainPanel.TrackWrapPanle.Children)
                {
                    item.SetData(Data.isBuy, TrackList[index], type, index);
                    index++;
                }
                // The previous close is read from the data pool and passed to the summaries and
                // the tick table.
                double preClose = Convert.ToDouble(Weldalio.Core.Protocols.DataPool.GetValue(DataSec, Weldalio.Core.QuoteFields.prev_close));
                BidData.mainPanel.level2_show.SetData(isbuy, total_ShareValue, Data.Time, Data.Price, Data.Money, preClose, true);
                BidData.mainPanel.level3_show.SetData(isbuy, Data.ActiveVolume * 1.0 / ShareCountPerUnit, Data.ActiveMoney, Data.PasstiveVolume * 1.0 / ShareCountPerUnit, Data.PasstiveMoney);
                BidData.mainPanel.last_show.SetData(isbuy, cancel_ShareValue, Data.CheDanTime, Data.Price, Data.Price * Data.CancelVolume, preClose, false);
                BidData.mainPanel.arc_panel.SetData(queue_ShareValue, deal_ShareValue, total_ShareValue, cancel_ShareValue, Data.isBuy);
                BidData.mainPanel.table_show.UpdateDataTableUI(ShareCountPerUnit, Data.isBuy, Data.TickList, preClose);
                IsDoubleClick = false;
                return;

            }
            // Convert.ToInt32 rounds to nearest with ties to even, so 250 queued shares at 100 per
            // unit give 2.
            int queue_shareVolume = Convert.ToInt32((Data.OringinVolume - Data.TicksVolume - Data.CancelVolume) / (ShareCountPerUnit * 1.0));
            double queue_moneyvolume = Data.Price * queue_shareVolume * ShareCountPerUnit;            
            var TrackList2 = new List<TrackData>();            
            int index2 = 0;
            string type2 = BrushKeys.C2;
            var res2 = BidData.GetOrderStr(Data, out type2);
            TrackList2.Add(new TrackData("总" + res2, CalRealData(Data.OringinVolume, ShareCountPerUnit), Data.Money));
            TrackList2.Add(new TrackData("成交", CalRealData(Data.TicksVolume, ShareCountPerUnit), Data.DealMoney));
            TrackList2.Add(new TrackData("排队", queue_shareVolume, queue_moneyvolume));
            TrackList2.Add(new TrackData("撤单", CalRealData(Data.CancelVolume, ShareCountPerUnit), tipDeal));
            bool isbuy2 = Data.isBuy;
            foreach (TrackPanle item in BidData.mainPanel.TrackWrapPanle.Children)
            {
                item.SetData(Data.isBuy, TrackList2[index2], type2, index2);
                index2++;
            }
            double preClose2 = Weldalio.Core.Protocols.DataPool.GetDoubleValue(DataSec, Weldalio.Core.QuoteFields.prev_close);
            BidData.mainPanel.level2_show.SetData(isbuy2, CalRealData(Data.OringinVolume, ShareCountPerUnit), Data.Time, Data.Price, Data.Money, preClose2, true);
            BidData.mainPanel.level3_show.SetData(isbuy2, CalRealData(Data.ActiveVolume, ShareCountPerUnit), Data.ActiveMoney, CalRealData(Data.PasstiveVolume, ShareCountPerUnit), Data.PasstiveMoney);
            BidData.mainPanel.last_show.SetData(isbuy2, CalRealData(Data.CancelVolume, ShareCountPerUnit), Data.CheDanTime, Data.Price, Data.Price * Data.CancelVolume, preClose2, false);
            BidData.mainPanel.arc_panel.SetData(queue_shareVolume, CalRealData(Data.TicksVolume, ShareCountPerUnit), CalRealData(Data.OringinVolume, ShareCountPerUnit), CalRealData(Data.CancelVolume, ShareCountPerUnit), Data.isBuy);
            BidData.mainPanel.table_show.UpdateDataTableUI(ShareCountPerUnit, Data.isBuy, Data.TickList, preClose2);
            IsDoubleClick = false;
        }

        /// <summary>
        /// Divides volume by its second argument, which every call here passes as shares per unit,
        /// and rounds with Convert.ToInt32: 1250/100 = 12.5 gives 12, and 1350/100 gives 14.
        /// </summary>
        public int CalRealData(double volume, int index)
        {
            return Convert.ToInt32(volume / (index * 1.0));
        }
    }
}
