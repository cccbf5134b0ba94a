/*
 * Lays out up to ten weighted words at random free spots and draws them into a WPF DrawingVisual.
 * Each word is measured with GDI+ and placed where an off-screen bitmap is still empty. It is then
 * drawn both into that bitmap, as an occupancy mask, and into the visual. A summed-area table in
 * Data, refreshed after each placement, lets FindBlankPosition test a rectangle for emptiness with
 * four reads while it spirals outward from a random point. Resize must be called first, because
 * Replot, Update and FindBlankPosition use Size and Data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Drawing;
using System.Windows;
using Common;
using Weldalio.UI;

namespace Weldalio.Widgets.NewWordCloudImage
{
    /// <summary>
    /// 词云系列，在一个位图上依次寻找空白位置绘制分词
    /// </summary>
    internal class WordCloudSeries : DrawingVisual
    {
        /// <summary>
        /// How many tags Replot tries: the item count, capped at 10.
        /// </summary>
        int num;
        List<string> brushkey = new List<string>() {BrushKeys.Blue7, BrushKeys.Cyan7, BrushKeys.Orange7,
            BrushKeys.Pink7,BrushKeys.DarkBlue7, BrushKeys.Red7,BrushKeys.Green7, BrushKeys.Gold7,BrushKeys.Gray7};
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public WordCloudSeries()
        {
            // 像素字体平滑模式
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            // 开启 Aliased 的文本渲染，WPF 官方文档明确写了的，只有配合上面的模式，才会真的没有 ClearType 效果产生的抗锯齿的像素
            // https://docs.microsoft.com/zh-cn/dotnet/framework/wpf/advanced/optimizing-performance-controls#rendering-text-with-no-antialiasing
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);
        }
        /// <summary>
        /// Sets the layout size and a zeroed table with one cell per pixel; calling it again
        /// discards earlier placements.
        /// </summary>
        public void Resize(System.Drawing.Size size)
        {
            Size = size;
            Data = new uint[size.Width, size.Height];
        }
        private System.Drawing.Size Size { get; set; }

        internal uint[,] Data { get; set; }
        /// <summary>
        /// 重绘所有的分词
        /// </summary>
        public void Replot(List<TagData> items)
        {
            if (items == null || items.Count == 0)
            {
                // 需要执行一次保护性的关闭，否则会关闭异常.
                this.RenderOpen().Close();

                return;
            }

            // 获取绘图上下文
            var context = this.RenderOpen();

            int step = 1;
            // Off-screen bitmap of the layout size that receives the tags drawn with GDI+ for
            // occupancy testing. It is disposed after the visual's context is closed.
            var bitmapAgent = new BitmapAgent(this.Size);



            using (var graphics = System.Drawing.Graphics.FromImage(bitmapAgent.Bitmap))
            {
                var max = this.Size.Height;
                var stringFormat = StringFormat.GenericTypographic;
                stringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;

                // FindBlankPosition returns (-1, -1) when no spot fits, so this value serves as
                // the not-found marker.
                var point = new System.Drawing.Point(-1, -1);
                num = items.Count > 10 ? 10 : items.Count;
                var colorIndex = 0;
         
                for (var i = 0; i < num; i++, colorIndex++)
                {
                    // The size is the smaller of the previous size and 13·log10(weight), so it
                    // never grows down the list. Example: height 300 and weight 1000 give 39, a
                    // next weight of 100 gives 26, and a later weight of 10000 still gives 26. A
                    // weight above 0 and at most 1 yields 0 or less and ends the loop.
                    max = (int)Math.Min(max, 13d * Math.Log10(items[i].Weight));
                    var possibleAreaLocation = point;
                    // colorIndex equals i until i reaches 8, where it goes back to 0. The ninth
                    // tag therefore uses the first color and the tenth tag the second.
                    if (i == brushkey.Count - 1)
                    {
                        colorIndex = 0;
                    }
                    var brush = Theme.Brushes[brushkey[colorIndex]];
                    FormattedText text;
                    Font font;
                    if (max <= 0)
                    {
                        break;
                    }
                    // Shrinks the font one pixel at a time until a blank spot fits the measured
                    // tag. Each font that fails is disposed, and the one that fits is kept for
                    // drawing.
                    do
                    {
                        font = new Font("Microsoft Yahei", max, GraphicsUnit.Pixel);
                        var tagSize = graphics.MeasureString(items[i].Tag, font, new PointF(0f, 0f), stringFormat).ToSize();
                        text = make_formatted_text(items[i].Tag, brush, font.Size);

                        // 找到一个空白的矩形
                        possibleAreaLocation = FindBlankPosition(tagSize);

                        if (possibleAreaLocation != point)
                        {
                            break;
                        }
                        font.Dispose();
                        max -= step;
                    } while (max > 0);
                    // 绘制文字
                    if (max <= 0)
                    {
                        break;
                    }
                    // Only the theme color's RGB is used; FromArgb with three components produces
                    // an opaque color.
                    var color = Theme.SolidColorBrushes[BrushKeys.Transparent].Color;

                    using (var gdiBrush = new SolidBrush(System.Drawing.Color.FromArgb(color.R, color.G, color.B)))
                    {
                        graphics.DrawString(items[i].Tag, font, gdiBrush, possibleAreaLocation.X, possibleAreaLocation.Y, stringFormat);
                    }
                    font.Dispose();

                    // The visible text goes to the WPF context at the same point as the mask text
                    // in the bitmap, using the tf typeface.
                    context.DrawText(text, new System.Windows.Point(possibleAreaLocation.X, possibleAreaLocation.Y));
                    // Refreshes the summed-area table from the placement point, so the next
                    // FindBlankPosition call sees this tag.
                    Update(this, bitmapAgent, possibleAreaLocation.X, possibleAreaLocation.Y);
                }
            }
            // 关闭绘图上下文以完成绘制操作

            context.Close();
            bitmapAgent.Dispose();
        }

        /// <summary>
        /// 生成随机数.
        /// </summary>
        internal static Random Random { get; } = new Random();
        ///  默认字体和当前版本回测样式保持一致
        public static readonly Typeface tf = new Typeface(Theme.Fonts.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        /// <summary>
        /// Builds WPF text in the shared default typeface for the current culture, laid out left to
        /// right.
        /// </summary>
        public static FormattedText make_formatted_text(string text, System.Windows.Media.Brush brush, double size)
        {

            return new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, size, brush);
        }

        /// <summary>
        /// Recomputes the summed-area table only for cells right of and below the placement point,
        /// because pixels drawn there cannot change the sums of cells above or to the left. A
        /// cell's own value is the OR of its pixel's bytes, which is zero for a blank pixel. To
        /// that it adds the left and upper sums and subtracts the upper-left one. posX and posY are
        /// at least 1 when they come from FindBlankPosition, so the x-1 and y-1 reads stay in
        /// range.
        /// </summary>
        internal static void Update(WordCloudSeries layoutMap, BitmapAgent bitmapAgent, int posX, int posY)
        {
            for (int y = posY; y < bitmapAgent.Size.Height; y++)
            {
                for (int x = posX; x < bitmapAgent.Size.Width; x++)
                {
                    byte aAlpha = (byte)0;
                    // 求出未加入
                    for (int i = 0; i < ColorHelp.PixelSize; i++)
                    {
                        int index = (y * bitmapAgent.Stride) + (x * ColorHelp.PixelSize) + i;
                        aAlpha = (byte)(aAlpha | bitmapAgent.Data[index]);
                    }


                    // 这里利用之前求出的大矩形然后给不是字的地方赋值上之前求出的矩形
                    
                    layoutMap.Data[x, y] = (uint)(aAlpha + layoutMap.Data[x - 1, y] + layoutMap.Data[x, y - 1] - layoutMap.Data[x - 1, y - 1]);

                }
            }

        }

        /// <summary>
        /// Sums the occupancy over the cells from (x+1, y+1) to (x+w, y+h) using four table
        /// corners; zero means the rectangle is blank. Example: corners 10 at (x,y), 50 at
        /// (x+w,y+h), 20 at (x+w,y) and 25 at (x,y+h) give 60 − 45 = 15.
        /// </summary>
        public ulong GetArea(Rectangle rectangle)
        {
            int xmin = rectangle.X;
            int ymin = rectangle.Y;
            int w = rectangle.Width;
            int h = rectangle.Height;

            return (ulong)(Data[xmin, ymin] + Data[xmin + w, ymin + h]) - (ulong)(Data[xmin + w, ymin] + Data[xmin, ymin + h]);
        }
        /// <summary>
        /// Starts at a random point and walks a square spiral of offsets around it, testing at most
        /// maxDelta² offsets. It returns the first offset whose rectangle lies strictly inside the
        /// layout and has zero area, and (-1, -1) otherwise.
        /// </summary>
        public System.Drawing.Point FindBlankPosition(System.Drawing.Size tagSize)
        {
            // Random.Next(1, n) gives 1 to n-1, so the start point lies inside the layout.
            var randomX = Random.Next(1, this.Size.Width);
            var randomY = Random.Next(1, this.Size.Height);
            var dx = 0;
            var dy = 0;
            var x = 0;
            var y = -1;
            var maxDelta = Math.Max(this.Size.Width - tagSize.Width, this.Size.Height - tagSize.Height);
            var length = maxDelta * maxDelta;
            // sx and sy are the free room on each axis, and offsets beyond half of it are not
            // tested. Example: width 400 and tag width 100 give sx 300, so dx stays within ±150.
            int sx = this.Size.Width - tagSize.Width;
            int sy = this.Size.Height - tagSize.Height;
            for (var i = 0; i < length; i++)
            {
                if (-sx / 2 <= dx && dx <= sx / 2 && -sy / 2 <= dy && dy <= sy / 2)
                {
                    var pointX = dx + randomX;
                    var pointY = dy + randomY;
                    var rectangle = new System.Drawing.Rectangle(pointX, pointY, tagSize.Width, tagSize.Height);
                    if (pointY > 0 && pointY < this.Size.Height - tagSize.Height && pointX > 0 && pointX < this.Size.Width - tagSize.Width)
                    {

                        if (this.GetArea(rectangle) == 0)
                        {
                            return new System.Drawing.Point(pointX, pointY);
                        }
                    }
                }
                // Turns the step direction at the spiral's corners. Starting with step (0, -1),
                // the offsets visited are (0,0), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1),
                // (0,-1), (1,-1), (2,-1) and so on outward.
                if (dx == dy || ((dx < 0) && (dx == -dy)) || ((dx > 0) && (dx == 1 - dy)))
                {
                    var tmp = x;
                    x = -y;
                    y = tmp;

                }
                dx += x;
                dy += y;
            }
            return new System.Drawing.Point(-1, -1);
        }
    }

}
