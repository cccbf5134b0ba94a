/*
 * Displays one price level as a row. Index and price dock left; detail dot and volume dock right,
 * and the buy/sell sign panel, added last, fills the space between them. The numeric SetValue
 * formats the price and lot count and colors the detail dot by side and size. The string SetValue
 * shows the given text and hides the dot. IsBuy swaps the sign icon.
 */
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Core;
namespace Weldalio.Widgets
{
    public class UnitPanel : UserControl
    {
        //主面板
        private DockPanel MainPanel;
        //档位
        public Label IndexLab;
        //委托价格
        public Label PriceLab;
        //委托手数
        public Label CountLab;

        //明细
        public Label DetailLab;
        //详情的小圆
        public WeldalioRoundButton DetaiEllipse;

        /// <summary>
        /// Sign area between price and volume; as the last child of MainPanel it takes the leftover
        /// width.
        /// </summary>
        public BidAskSignPanel signPanel;
        public Label signLabel;
        public Border border;

        public UnitPanel()
        {
            MainPanel = new DockPanel()
            {
                LastChildFill = true,
            };

            //IndexLab
            IndexLab = new Label()
            {
                Content = "--",
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(5, 2, 2, 2),
            };

            //PriceLab
            PriceLab = new Label()
            {
                Content = "--",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 5, 2),
            };

            //CountLab
            CountLab = new Label()
            {
                Content = "--",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 5, 2),
            };

            //DetailLab
            DetailLab = new Label
            {
                Content = "",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(2, 2, 2, 2),
            };

            //委托方向符号
            this.signPanel = new BidAskSignPanel()
            {
                MinWidth = 20,
                MinHeight = 16,
                Height = 20,
                Margin = new Thickness(0),
                Visibility = Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            signLabel = new Label()
            {
                Margin = new Thickness(0,-1,0,0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalAlignment=VerticalAlignment.Center
            };
            this.border = new Border()
            {
                BorderBrush = UI.Theme.Brushes[UI.BrushKeys.Gray4],
                CornerRadius = new CornerRadius(2),
                BorderThickness = new Thickness(1),
                Background = System.Windows.Media.Brushes.Transparent
            };
            // Starts collapsed so an unfilled row shows no dot; SetValue(double...) makes it
            // visible and SetValue(string...) hides it again.
            this.DetaiEllipse = new WeldalioRoundButton()
            {
                Visibility = Visibility.Collapsed,
                Width = 18,
                Height = 18,
                InsideRoundRadius = 10,
                OutsideRoundRadius = 18,
                VerticalAlignment = VerticalAlignment.Center
            };
            this.border.Child = signLabel;
            signPanel.AddChild(border, Dock.Right);//小红框，小绿框
            // IsBuy is always false here because the constructor runs before any initializer can
            // set it, so the sell icon is chosen first and setting IsBuy updates it.
            if (IsBuy)
            {
                signPanel.IconResource = "DrawingGroup.BuyFlag";//买入图标
                this.border.SetBorderBrushKey(BrushKeys.Gray4);

            }
            else
            { 
                signPanel.IconResource = "DrawingGroup.SellFlag";//卖出图标
                // Both branches set the same Gray4 border brush, so only the icon depends on the
                // side.
                this.border.SetBorderBrushKey(BrushKeys.Gray4);

            }
            //档位、价格
            this.MainPanel.AddChild(IndexLab, Dock.Left);
            this.MainPanel.AddChild(PriceLab, Dock.Left);
            this.MainPanel.AddChild(DetailLab, Dock.Right);
            this.MainPanel.AddChild(CountLab, Dock.Right);
            this.MainPanel.AddChild(signPanel, Dock.Right);
            //end
            //细线
            IndexLab.SetBorderBrushKey(BrushKeys.L1);
            CountLab.SetBorderBrushKey(BrushKeys.L1);
            PriceLab.SetBorderBrushKey(BrushKeys.L1);
            DetailLab.SetBorderBrushKey(BrushKeys.L1);

            this.CountLab.SetForegroundKey(BrushKeys.DataFieldValue);

            // Index and detail are fixed at 40, and PriceLab gets half of the width beyond 80. At
            // a width of 300, that is 110, and volume and the sign share the rest. At 80 or less,
            // PriceLab keeps its previous width.
            this.SizeChanged += (sender, e) =>
            {

                double width = 80;
                this.IndexLab.Width = 40;
                this.DetailLab.Width = 40;


                var w = (this.ActualWidth - width) / 2;
                if (w <= 0)
                    w = 0;
                else
                    this.PriceLab.Width = w;


            };

            // The dot sits inside DetailLab, whose centered content alignment puts it in the
            // middle of the 40-wide column.
            this.DetailLab.Content = this.DetaiEllipse;


            this.Content = MainPanel;
        }

        private int _Index;

        /// <summary>
        /// Price last written by the numeric SetValue, 0 when that price was NaN; the string
        /// overload leaves it unchanged.
        /// </summary>
        public double Price;

        /// <summary>
        /// The getter returns the stored value minus one, so setting 5 displays "5" while Index
        /// then returns 4.
        /// </summary>
        public int Index
        {
            get { return _Index - 1; }
            set
            {
                _Index = value;
                this.IndexLab.Content = value.ToString();
            }
        }

        private bool _IsBuy;

        /// <summary>
        /// Setting this changes only the sign icon; an already shown detail dot keeps the color
        /// SetValue chose from IsBuy at that time.
        /// </summary>
        public bool IsBuy
        {
            get { return _IsBuy; }
            set
            {
                _IsBuy = value;
                signPanel.IconResource = value ? "DrawingGroup.BuyFlag" : "DrawingGroup.SellFlag";
            }
        }

        public void SetValue(double price, double volume, string BrushKey, uint CodeDecimal, uint shareCountPerUnit)
        {
            if (double.IsNaN(price))
            {
                this.PriceLab.Content = "--";
                this.Price = 0;
            }
            else
            {
                // CodeDecimal sets the fixed number of decimals, so 12.3 with 2 shows as 12.30.
                this.PriceLab.Content = price.ToString(string.Format("F{0}", CodeDecimal));
                this.Price = price;
            }

            // Volume is shown in units of shareCountPerUnit, rounded half away from zero, so 250
            // shares at 100 per unit shows 3. A zero unit size gives a non-finite double, not an
            // exception.
            this.CountLab.Content = Math.Round((double)volume / (double)shareCountPerUnit, MidpointRounding.AwayFromZero).ToString();

            this.PriceLab.SetForegroundKey(BrushKey);

            DetaiEllipse.Visibility = Visibility.Visible;
            // Raw volume above 20000 gets the rise color for buy or the fall color for sell;
            // smaller volumes use F3.
            if (volume > 20000)
            {
                //修改 原来买方绿色 卖方红色
                DetaiEllipse.SetBackgroundKey(this.IsBuy ?  BrushKeys.DataRise : BrushKeys.DataFall);
            }
            else
            {
                DetaiEllipse.SetBackgroundKey( BrushKeys.F3);
            }

        }

        /// <summary>
        /// Shows the given strings as-is in the C2 color and hides the dot, leaving Price
        /// untouched.
        /// </summary>
        public void SetValue(string price, string volume)
        {

            this.PriceLab.Content = price;
            this.CountLab.Content = volume;

            this.PriceLab.SetForegroundKey(BrushKeys.C2);
            DetaiEllipse.Visibility = Visibility.Hidden;
        }

    }
}
