/*
 * Shows one row of a breakdown table: an optional small colour square with a name, then a volume
 * and an amount. The constructor builds the row with the square hidden. SetData fills it, treating
 * index 0 as the heading row styled with the given brush and indices 1 to 3 as data rows whose
 * square takes the same colours ArcPanel gives its three slices. ClearData puts dashes back in the
 * two values, and TrackData carries the title, count and amount for one row.
 */
using Weldalio.UI;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    public class TrackPanle:UserControl
    {
        DockPanel MainDoc;
        TextBlock NameBlock;
        TextBlock CountBlock;
        TextBlock MoneyBlock;
        Rectangle rectangle_only;

        public TrackPanle(string nameblock)
        {
            MainDoc = new DockPanel();
            rectangle_only = new Rectangle() { Height = 10, Width = 10 };
            NameBlock = new TextBlock() { TextAlignment = TextAlignment.Right,Padding = new Thickness(0,0,0,1) };
            CountBlock = new TextBlock() { TextAlignment = TextAlignment.Center,MinWidth = 60 ,Padding = new Thickness(0, 0, 0, 1) };
            MoneyBlock = new TextBlock() { TextAlignment = TextAlignment.Center,MinWidth = 60 ,Padding = new Thickness(0, 0, 0, 1) };

            NameBlock.SetForegroundKey(BrushKeys.C2);
            CountBlock.SetForegroundKey(BrushKeys.C2);
            MoneyBlock.SetForegroundKey(BrushKeys.C2);
            NameBlock.Text = nameblock;
            // 设置统一的字号
            this.SetFontSizeKey(FontKeys.Smaller);
            rectangle_only.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataFall);
            rectangle_only.Visibility = Visibility.Hidden;
            // The name and the square share one wrapper docked on the left, followed by count and
            // amount; the amount, as the last child, takes the remaining width.
            MainDoc.AddChild(makeWrap(rectangle_only,NameBlock), Dock.Left);
            MainDoc.AddChild(CountBlock, Dock.Left);
            MainDoc.AddChild(MoneyBlock, Dock.Left);
            Content = MainDoc;
        }

        /// <summary>
        /// 把一个小矩形和文本包在一起
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="block"></param>
        /// <returns></returns>
        DockPanel makeWrap(Rectangle rect, TextBlock block)
        {
            DockPanel doc = new DockPanel() { MinWidth = 60 };
            block.Margin = new Thickness(5, 0, 0, 0);
            // Both are docked right in turn, so the square ends up left of the text; the 5-unit
            // left margin on the text keeps the two apart.
            doc.AddChild(block, Dock.Right);
            doc.AddChild(rect, Dock.Right);
            return doc;
        }

        /// <summary>
        /// i selects the row role. Only i == 0 uses brushkey and data.TitleStr, setting margins,
        /// colouring all three texts and replacing the name. Other rows keep the name given to the
        /// constructor and only update count and amount. An i of 1, 2 or 3 also shows and colours
        /// the square, and any other value leaves the square as it was; isbuy matters only for
        /// those square colours.
        /// </summary>
        public void SetData(bool isbuy, TrackData data, string brushkey,int i)
        {
            if (i == 0)
            {
                MainDoc.Margin = new Thickness(0, 2, 0, 4);
                NameBlock.SetForegroundKey(brushkey);
                NameBlock.MinWidth = 50;

                CountBlock.SetForegroundKey(brushkey);
                MoneyBlock.SetForegroundKey(brushkey);

                NameBlock.Text = data.TitleStr;
                // Zero prints as "0.00手"; other counts use default formatting, so 1200 gives
                // "1200手".
                CountBlock.Text = data.Count == 0 ? data.Count.ToString("0.00") + "手" : (data.Count.ToString() + "手");
                MoneyBlock.Text = BidData.StringNumber2(data.Money,2);
            }
            else
            {
                CountBlock.Text = data.Count == 0 ? data.Count.ToString("0.00") + "手" : (data.Count.ToString() + "手");
                MoneyBlock.Text = BidData.StringNumber2(data.Money,2);
                if (isbuy)
                {
                    switch (i)
                    {
                        // Same brushes, in the same order, as ArcPanel gives its 成交, 排队 and 撤单
                        // slices on the buy side.
                        case 1:
                            rectangle_only.Visibility = Visibility.Visible;
                            rectangle_only.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataRise);
                            break;
                        case 2:
                            rectangle_only.Visibility = Visibility.Visible;
                            rectangle_only.SetResourceReference(Rectangle.FillProperty, BrushKeys.Red4);
                            break;
                        case 3:
                            rectangle_only.Visibility = Visibility.Visible;
                            rectangle_only.SetResourceReference(Rectangle.FillProperty, BrushKeys.Gray4);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (i)
                    {
                        // Sell-side counterparts of ArcPanel's slice brushes: fall colour, green,
                        // then gray.
                        case 1:
                            rectangle_only.Visibility = Visibility.Visible;
                            rectangle_only.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataFall);
                            break;
                        case 2:
                            rectangle_only.Visibility = Visibility.Visible;
                            rectangle_only.SetResourceReference(Rectangle.FillProperty, BrushKeys.Green4);
                            break;
                        case 3:
                            rectangle_only.Visibility = Visibility.Visible;
                            rectangle_only.SetResourceReference(Rectangle.FillProperty, BrushKeys.Gray4);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the two values are reset; the name, colours and square keep their last state.
        /// </summary>
        public void ClearData()
        {
            CountBlock.Text = "--";
            MoneyBlock.Text = "--";
        }


    }

    public class TrackData
    {
        public string TitleStr = string.Empty;
        public double Count;
        public double Money;
        public TrackData(string title, double count, double money)
        {
            TitleStr = title;
            Count = count;
            Money = money;
        }
    }



}
