/*
 * Builds a shareable screenshot of a WPF element. The element is rendered to a bitmap and then
 * placed under a 60-unit header that shows the app icon, title, capture time, download text and a
 * row of A-share index quotes. RequestIndexModelDataAsync fills IndexModelCollection and AppTime,
 * which the header reads, so it has to complete before DoScreenShoot for current quotes to appear.
 * DoScreenShoot passes its bitmap to SetScreenShotImage, which calls RenderAppContext and then
 * RenderIndexs once per index; each call returns the point where the next block starts.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.Table.BaseModel;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Plugins
{
    /// <summary>
    /// AppTime starts as local time at construction and is replaced by server time after each quote
    /// request.
    /// </summary>
    public class ScreenShotModel
    {
        /// <summary>
        /// The same field list is used for the request and for the reply wrapper, and the
        /// converters read name, latest, previous close and rise amount and percentage from it.
        /// </summary>
        private static readonly ICollection<QuoteField> IndexMainFields = new List<QuoteField>
        {
            QuoteFields.security_name,
            QuoteFields.full_code,
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.sign,
            QuoteFields.stop_brand,
            QuoteFields.rise_amount,
            QuoteFields.rise_percentage
        };

        /// <summary>
        /// A股主要指数
        /// </summary>
        private static readonly List<Security> IndexMainSecuritys = new List<Security>
        {
            Security.FromString("USHI1A0001"), //上证指数
            Security.FromString("USZI399001"), //深证成指
            Security.FromString("USZI399006"), //创业板指
            Security.FromString("USHI1B0680"), //科创板指
            Security.FromString("USTI899050"), //北证50
        };

        /// <summary>
        /// 水印字符
        /// </summary>
        public string WatermarkText { get; set; } = "示例行情终端";

        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppTitle { get; set; } = "示例行情终端";

        /// <summary>
        /// 截取时间
        /// </summary>
        public string AppTime { get; set; } = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

        /// <summary>
        /// 下载链接文字
        /// </summary>
        public string AppDownloadTitle { get; set; } = "示例行情终端下载地址";

        /// <summary>
        /// 下载链接
        /// </summary>
        public string AppDownloadUrl { get; set; } = "download.example/app";


        /// <summary>
        /// 应用图标
        /// </summary>
        public DrawingImage AppIconGeometry { get; } = (DrawingImage) Application.Current.TryFindResource("DrawingGroup.AppIcon");

        /// <summary>
        /// 指数集合
        /// </summary>
        public ObservableCollection<SecurityPriceChangeModel> IndexModelCollection { get; set; } = new ObservableCollection<SecurityPriceChangeModel>();

        /// <summary>
        /// 缩放因子
        /// </summary>
        public const double ScaleFactor = 1.0;

        public ScreenShotModel()
        {
        }

        /// <summary>
        /// 截图功能
        /// </summary>
        /// <param name="element">要截图的元素</param>
        /// <param name="scaleFactor">缩放因子</param>
        /// <returns></returns>
        public RenderTargetBitmap DoScreenShoot(FrameworkElement element, double scaleFactor = 1.0)
        {
            // When the element has not been laid out and its actual size is 0, a 900 by 700
            // fallback is used without scaling. Otherwise the size is multiplied: a 450 by 300
            // element at scaleFactor 2 gives a 900 by 600 bitmap, and the int cast drops any
            // fraction.
            var width = element.ActualWidth > 0 ? element.ActualWidth * scaleFactor : 900;
            var height = element.ActualHeight > 0 ? element.ActualHeight * scaleFactor : 700;
            // At 96 DPI one pixel equals one device-independent unit, so SetScreenShotImage can
            // use the bitmap's Width and Height directly as layout sizes.
            var renderBitmap = new RenderTargetBitmap(
                (int) width,
                (int) height,
                96d,
                96d,
                PixelFormats.Default);

            if (scaleFactor == 1.0)
            {
                renderBitmap.Render(element); // 进行渲染
            }
            else
            {
                // Other scale factors draw the view through a scale transform so it fills the
                // scaled bitmap.
                var scaledVisual = new DrawingVisual();
                using (var scaledContext = scaledVisual.RenderOpen())
                {
                    scaledContext.PushTransform(new ScaleTransform(scaleFactor, scaleFactor));
                    var viewRect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                    // The brush's absolute Viewbox is the element's unscaled bounds, so it paints
                    // the whole element into a rectangle of the same size, which the pushed
                    // transform then enlarges.
                    scaledContext.DrawRectangle(new VisualBrush(element)
                    {
                        Viewbox = viewRect,
                        ViewboxUnits = BrushMappingMode.Absolute
                    }, null, viewRect);
                }

                renderBitmap.Render(scaledVisual);
            }

            // The 60-unit bottom padding matches the header band, because SetScreenShotImage draws
            // the screenshot 60 units down. The result is the element's width by its height plus
            // 60, with no watermark, since the flag keeps its default.
            return SetScreenShotImage(renderBitmap, new Thickness(0, 0, 0, 60));
        }

        /// <summary>
        /// 制作截图过后的背景并添加一些内容
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <param name="padding"></param>
        /// <param name="needWatermark">是否需要水印</param>
        /// <returns></returns>
        private RenderTargetBitmap SetScreenShotImage(BitmapSource bitmapImage, Thickness padding, bool needWatermark = false)
        {
            // For example, a 900 by 600 image with bottom padding 60 gives a 900 by 660 output.
            var width = bitmapImage.Width + padding.Right + padding.Left;
            var height = bitmapImage.Height + padding.Top + padding.Bottom;

            var renderResultBitmap = new RenderTargetBitmap(
                (int)width,
                (int)height,
                96d,
                96d,
                PixelFormats.Default);

            var drawingVisual = new DrawingVisual();
            // Header content starts 8 units in from the padded corner; each render step returns
            // the next start point and moves only along X.
            var currentRenderPoint = new Point(8 + padding.Left, 8 + padding.Top);
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                //绘制背景
                drawingContext.DrawRectangle(Theme.Brushes[BrushKeys.F1], null, new Rect(0, 0, width, height));
                // This call also paints the 60-unit header band, so it has to come before the
                // index blocks drawn on top of it.
                currentRenderPoint = RenderAppContext(drawingContext, currentRenderPoint, width);
                //绘制指数
                foreach (var indexModel in IndexModelCollection)
                {
                    // Blocks are laid out left to right in collection order, without wrapping, and
                    // RequestIndexModelDataAsync limits how many there are according to the width.
                    currentRenderPoint = RenderIndexs(drawingContext, currentRenderPoint, indexModel);
                }

                drawingContext.DrawImage(bitmapImage, new Rect(padding.Left, 60 + padding.Top, bitmapImage.Width,
                    bitmapImage.Height));

                if (needWatermark)
                {
                    var formattedText = ChartHelpers.GetFormattedText(WatermarkText,
                        Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.C2, 0.2),
                        32);

                    // Centres the text over the screenshot area, not the whole output, by
                    // subtracting half the text's size from the image's midpoint.
                    var upLeftPos = new Point((padding.Left + bitmapImage.Width / 2) - (formattedText.Width / 2),
                        padding.Top + 60 + bitmapImage.Height / 2 - (formattedText.Height / 2));
                    drawingContext.DrawText(formattedText, upLeftPos);
                }
            }

            renderResultBitmap.Render(drawingVisual);
            return renderResultBitmap;
        }

        /// <summary>
        /// Paints the header band across the full width, the app info on the left, and the download
        /// texts right-aligned 8 units from the right edge. The returned X is past the wider of
        /// title and time plus a 32-unit gap: text at X 48 with a title 100 wide and a time 120
        /// wide returns X 200.
        /// </summary>
        private Point RenderAppContext(DrawingContext dc, Point leftTop, double maxWidth)
        {
            dc.DrawRectangle(Theme.Brushes[BrushKeys.F4], null, new Rect(0, 0, maxWidth, 60));
            // Without the icon resource, the text starts at leftTop without the 40-unit shift.
            if (AppIconGeometry != null)
            {
                var appIconDrawingImage = AppIconGeometry.Clone();
                const double imageMargin = 8d;
                const double actualSideLength = 0d;
                const double renderSideLength = 32d;

                var drawingGroup = new DrawingGroup();
                using (var drawing = drawingGroup.Open())
                {
                    drawing.DrawDrawing(appIconDrawingImage.Drawing);
                }

                var transformGroup = new TransformGroup();
                transformGroup.Children.Add(new TranslateTransform(8+actualSideLength, 14 + actualSideLength));
                drawingGroup.Transform = transformGroup;
                dc.DrawDrawing(drawingGroup);
                // The icon is drawn at a fixed (8, 14) inside the header whatever leftTop is, and
                // the text moves right by the 32-unit icon side plus the 8-unit margin.
                leftTop = new Point(leftTop.X + renderSideLength + imageMargin, leftTop.Y);
            }

            var formattedText = ChartHelpers.GetFormattedText(AppTitle, Theme.Brushes[BrushKeys.Gray9], 16);
            formattedText.SetFontWeight(FontWeights.Bold);
            dc.DrawText(formattedText, leftTop);

            var formattedText1 = ChartHelpers.GetFormattedText(AppTime, Theme.Brushes[BrushKeys.Gray6], 12);
            dc.DrawText(formattedText1, new Point(leftTop.X, leftTop.Y + 28));

            var formattedDownloadText = ChartHelpers.GetFormattedText(AppDownloadTitle, Theme.Brushes[BrushKeys.Gray9], 14);
            dc.DrawText(formattedDownloadText, new Point(maxWidth - formattedDownloadText.Width - 8, leftTop.Y));

            var formattedDownloadUrlText = ChartHelpers.GetFormattedText(AppDownloadUrl, Theme.Brushes[BrushKeys.Gray9], 14);
            dc.DrawText(formattedDownloadUrlText, new Point(maxWidth - formattedDownloadUrlText.Width - 8, leftTop.Y + 24));

            return new Point(Math.Max(leftTop.X + formattedText1.Width + 32, leftTop.X + formattedText.Width + 32), leftTop.Y);
        }

        /// <summary>
        /// 绘制指数
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="leftTop"></param>
        /// <param name="indexModel"></param>
        /// <returns></returns>
        private static Point RenderIndexs(DrawingContext dc, Point leftTop, SecurityPriceChangeModel indexModel)
        {
            // Each block has two lines: code and name in bold on top, then price, icon, change
            // amount and percentage below, coloured by the key chosen in
            // RequestIndexModelDataAsync.
            var indexCodeFormattedText = ChartHelpers.GetFormattedText(indexModel.Code, Theme.Brushes[BrushKeys.Gray8], 16);
            indexCodeFormattedText.SetFontWeight(FontWeights.Bold);
            dc.DrawText(indexCodeFormattedText, leftTop);

            var indexNameFormattedText = ChartHelpers.GetFormattedText(indexModel.Name, Theme.Brushes[BrushKeys.SecurityName], 16);
            indexNameFormattedText.SetFontWeight(FontWeights.Bold);
            dc.DrawText(indexNameFormattedText, new Point(leftTop.X + indexCodeFormattedText.Width + 8, leftTop.Y));

            var indexPriceFormattedText = ChartHelpers.GetFormattedText(indexModel.Price, Theme.Brushes[indexModel.PriceChangedColorKey], 16);
            indexPriceFormattedText.SetFontWeight(FontWeights.Bold);
            dc.DrawText(indexPriceFormattedText, new Point(leftTop.X, leftTop.Y + 24));

            //前一个图标宽度
            var preIconWidth = 12d;
            // When no geometry is found, the 12-unit default width leaves room as if an icon were
            // drawn, so the change text keeps its place.
            var geometry = (Geometry)Application.Current.TryFindResource(indexModel.PriceChangedIconKey);
            if (geometry != null)
            {
                var drawingGeometry = geometry.Clone();
                var transformGroup = new TransformGroup();
                // Scales the geometry into a 10 by 12 box and places it 4 units right of the price
                // text.
                transformGroup.Children.Add(new ScaleTransform(10 / drawingGeometry.Bounds.Width, 12 / drawingGeometry.Bounds.Height));
                transformGroup.Children.Add(new TranslateTransform(leftTop.X + indexPriceFormattedText.Width + 4, leftTop.Y+28));

                drawingGeometry.Transform = transformGroup;
                dc.DrawGeometry(Theme.Brushes[indexModel.PriceChangedColorKey],
                    Theme.Pens.MakePen(indexModel.PriceChangedColorKey),
                    drawingGeometry);
                preIconWidth = drawingGeometry.Bounds.Width;
            }

            // For example, a price 80 wide with the 12-unit default icon puts the change amount at
            // X plus 104.
            var changeAddWidth = preIconWidth + indexPriceFormattedText.Width + 12;

            var indexChangeAddFormattedText = ChartHelpers.GetFormattedText(indexModel.PriceChangeVal, Theme.Brushes[indexModel.PriceChangedColorKey], 12);
            dc.DrawText(indexChangeAddFormattedText, new Point(leftTop.X + changeAddWidth, leftTop.Y + 28));

            var indexChangePercent = ChartHelpers.GetFormattedText(indexModel.PriceChangePercentage, Theme.Brushes[indexModel.PriceChangedColorKey], 12);
            dc.DrawText(indexChangePercent, new Point(leftTop.X + changeAddWidth + indexChangeAddFormattedText.Width + 4, leftTop.Y + 28));



            // The next block starts 32 units past whichever line is wider: code, gap and name on
            // top, or the line below ending at the percentage.
            return new Point(Math.Max(leftTop.X + indexCodeFormattedText.Width + indexNameFormattedText.Width + 8 + 32, leftTop.X + changeAddWidth + indexChangeAddFormattedText.Width + indexChangePercent.Width + 4 + 32), leftTop.Y);
        }

        /// <summary>
        /// Picks how many indexes to show from the width: under 900 one, under 1200 two, under 1500
        /// three, up to 1800 four, and above that five. For example, width 1000 gives gear 2 and
        /// requests the first two securities.
        /// </summary>
        public async Task RequestIndexModelDataAsync(double width = 900)
        {
            width *= ScaleFactor;
            int gear;
            if (width < 900)
                gear = 1;
            else if (width < 1200)
                gear = 2;
            else if (width < 1500)
                gear = 3;
            else if (width <= 1800)
                gear = 4;
            else 
                gear = 5;
            var mainSecuritys = IndexMainSecuritys.Take(gear);
            var result = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(mainSecuritys, IndexMainFields);
            var indexCacheData = new RealtimeReplyDataWithCache(result, IndexMainFields);
            // The collection is cleared only after the request returns, so a request that throws
            // leaves the earlier entries in place.
            IndexModelCollection.Clear();
            // Walks the whole list but skips securities missing from the reply, so entries keep
            // the list's order.
            foreach (var ms in IndexMainSecuritys)
            {
                if (!indexCacheData.Data.TryGetValue(ms, out var fieldValues)) continue;
                var indexChange = FieldTextConverter.Convert(ms, QuoteFields.rise_amount, fieldValues, FieldValueFormat.Decimal2);
                var indexChangePercent =
                    FieldTextConverter.Convert(ms, QuoteFields.rise_percentage, fieldValues, FieldValueFormat.Percent2);
                var indexName = FieldTextConverter.Convert(ms, QuoteFields.security_name, fieldValues);
                var indexPrice = FieldTextConverter.Convert(ms, QuoteFields.latest, fieldValues, FieldValueFormat.precise);
                // The colour follows the sign of the rise amount, while the icon below compares
                // latest with previous close.
                var myBrushKey = FieldColorKeyCoverter.Convert(ms, QuoteFields.rise_amount, fieldValues, Weldalio.Sdk.ModuleModel.FieldValueColor.rise_fall_by_zero);
                var fieldIcon = string.Empty;
                // Both prices must be present and numeric, otherwise the key stays empty. Latest
                // above previous close picks Geometry.Rise, below it picks Geometry.Fall, and
                // equal prices leave the key empty.
                if (fieldValues.ContainsKey(QuoteFields.latest) && fieldValues.ContainsKey(QuoteFields.prev_close)
                                                                && fieldValues[QuoteFields.latest].TryValueAsDouble(out var latest)
                                                                && fieldValues[QuoteFields.prev_close]
                                                                    .TryValueAsDouble(out var prevClose)
                )
                {
                    fieldIcon = latest > prevClose ? "Geometry.Rise" : latest < prevClose ? "Geometry.Fall" : string.Empty;
                }
                IndexModelCollection.Add(new SecurityPriceChangeModel()
                {
                    Code = ms.Code.ToString(),
                    Name = indexName,
                    Price = indexPrice,
                    PriceChangedColorKey = myBrushKey,
                    PriceChangedIconKey = fieldIcon,
                    PriceChangePercentage = indexChangePercent,
                    PriceChangeVal = indexChange
                });
            }

            // Server time replaces the local clock, so the header shows when the quotes were
            // fetched.
            AppTime = DataCenter.Current.ServerTimeV2.ToString("yyyy/MM/dd HH:mm:ss");
        }
    }
}
