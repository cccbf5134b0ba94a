/*
 * Builds an order summary panel in code: a vertical stack holding a direction, price and
 * percentage row, a separator, a large-order row and a total row, each a three-column grid.
 * ResetConfig sets the large-order label and stores the config. SetModel fills the texts, picks
 * colors by direction and sets the bar fractions. For Bid or Ask, SetModel reads brush colors from
 * the stored config, so ResetConfig must run first. GetValue shortens large numbers with 万 and 亿
 * units.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    class OrdersInfo : UserControl
    {
        public OrdersInfo ()
        {
            var stackPanel = new StackPanel ();
            stackPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
            stackPanel.Margin = new System.Windows.Thickness(5);

            var container = stackPanel;
            container.SetBackgroundKey (BrushKeys.Transparent);

            var x = MakeInfo (tbOrderDirection, tbLastest, tbPercent);
            container.Children.Add (x);

            container.Children.Add (new Separator ());

            // Kept as a field so SetModel can collapse the whole large-order row.
            bigThan = MakeInfo (tbBigThan, tbBigThanValue, rtBigThanDisplay);
            // Set after MakeInfo because MakeInfo forces its right cell to Left alignment; Stretch
            // lets the bar span its column.
            rtBigThanDisplay.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            tbBigThan.SetForegroundKey (BrushKeys.C2);
            tbBigThanValue.SetForegroundKey (BrushKeys.C2);

            container.Children.Add (bigThan);

            var x2 = MakeInfo (tbTotal, tbTotalValue, rtTotalDisplay);
            rtTotalDisplay.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            tbTotal.SetForegroundKey (BrushKeys.C2);
            tbTotalValue.SetForegroundKey (BrushKeys.C2);

            container.Children.Add (x2);
     
            Content = container;
        }
        
        public void SetModel(OrderInfoModel model)
        {
            tbLastest.Text = model.PriceFormatted ?? "--";
            // The ?? fallback covers only null. For directions other than Bid and Ask,
            // ValueBrushKey is an empty string, and that empty string is what gets passed on.
            tbLastest.SetForegroundKey (model.ValueBrushKey ?? BrushKeys.C1);

            tbPercent.Text = model.PercentageFormatted ?? "--%";
            tbPercent.SetForegroundKey (model.PercentageBrushKey ?? BrushKeys.C1);

            tbOrderDirection.SetForegroundKey (model.ValueBrushKey ?? BrushKeys.C1);

            // Total is formatted with GetValue whatever the display type.
            tbTotalValue.Text = GetValue (model.Total);

            switch (model.OrderDirection) {
                case OrderDirection.Bid:
                    tbOrderDirection.Text = "委买价";
                    rtBigThanDisplay.SetBrushKey (_config.BrushInfo.BigBuy.ColorIndex);
                    rtTotalDisplay.SetBrushKey (_config.BrushInfo.MainBuy.ColorIndex);
                    break;
                case OrderDirection.Ask:
                    tbOrderDirection.Text = "委卖价";
                    rtBigThanDisplay.SetBrushKey (_config.BrushInfo.BigSell.ColorIndex);
                    rtTotalDisplay.SetBrushKey (_config.BrushInfo.MainSell.ColorIndex);
                    break;
                default:
                    tbOrderDirection.Text = "--";
                    rtBigThanDisplay.SetBrushKey (BrushKeys.C1);
                    rtTotalDisplay.SetBrushKey (BrushKeys.C1);
                    break;
            }

            // A negative BiggerThan hides the row; zero still shows it, with an empty bar.
            if (model.BiggerThan < 0) {
                bigThan.Visibility = System.Windows.Visibility.Collapsed;
            } else {
                bigThan.Visibility = System.Windows.Visibility.Visible;
                tbBigThanValue.Text = GetValue (model.BiggerThan);
                // The * 1.0 avoids integer division, so 300 of 1200 gives 0.25 rather than 0. A
                // zero or negative Total gives 0.
                rtBigThanDisplay.SetPercentage (model.Total > 0 ? model.BiggerThan * 1.0 / model.Total : 0.0);
            }
            // The total bar is always full, and the large-order bar is read against it.
            rtTotalDisplay.SetPercentage (1.0);
        }

        readonly Grid bigThan;

        DelegateConfig _config;
        public void ResetConfig(DelegateConfig config)
        {
            // Money gives ">" plus GetValue, so 30 becomes ">30.0"; Lot gives ">30手". Any other
            // display type keeps the previous label, but the config is still stored.
            switch (config.DisplayType) {
                case OrderDisplayType.Money:
                    tbBigThan.Text = ">" + GetValue (config.ParamsInfo.ParamValue);
                    break;
                case OrderDisplayType.Lot:
                    tbBigThan.Text = string.Format (">{0}手", config.ParamsInfo.ParamValue);
                    break;
            }

            this._config = config;
        }

        /// <summary>
        /// Thresholds are strict and output has one decimal: 250000 gives "25.0万", 300000000 gives
        /// "3.0亿", and exactly 10000 stays "10000.0".
        /// </summary>
        static string GetValue(double value)
        {
            var unit = "";
            if (value > 100000000.0) {
                value /= 100000000.0;
                unit = "亿";
            } else if (value > 10000.0) {
                value /= 10000.0;
                unit = "万";
            }
            return string.Format ("{0:F1}{1}", value, unit);
        }

        TextBlock tbOrderDirection = new TextBlock() { 
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
        };
        TextBlock tbLastest = new TextBlock() { 
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
        };
        TextBlock tbPercent = new TextBlock() { 
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
        };

        TextBlock tbBigThan = new TextBlock() { 
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
        };
        TextBlock tbBigThanValue = new TextBlock() { 
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
        };
        PercentageRect rtBigThanDisplay = new PercentageRect();

        TextBlock tbTotal = new TextBlock() { 
            Text = "总金额",
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
        };
        TextBlock tbTotalValue = new TextBlock() { 
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
        };
        PercentageRect rtTotalDisplay = new PercentageRect();

        /// <summary>
        /// Creates three equal star columns with one element each. The alignments set here override
        /// those from the field initializers.
        /// </summary>
        static Grid MakeInfo(FrameworkElement left, FrameworkElement center, FrameworkElement right)
        {
            var grid = new Grid ();
            grid.AddColumn (new System.Windows.GridLength (3.0, System.Windows.GridUnitType.Star));
            grid.AddColumn (new System.Windows.GridLength (3.0, System.Windows.GridUnitType.Star));
            grid.AddColumn (new System.Windows.GridLength (3.0, System.Windows.GridUnitType.Star));
            grid.AddChild (left, 0, 0); 
            grid.AddChild (center, 1, 0); 
            grid.AddChild (right, 2, 0); 
            left.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            center.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            right.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            return grid;
        }
    }

    internal class DelegateConfig
    {
        /// <summary>
        /// Defaults are a threshold parameter of 30, money display and the default brushes.
        /// </summary>
        public IndicatorParamsInfo ParamsInfo { get; set; } = new IndicatorParamsInfo () { ParamValue = 30 };
        public OrderDisplayType DisplayType { get; set; } = OrderDisplayType.Money;
        public BrushInfo BrushInfo { get; set; } = new BrushInfo ();
    }

    class OrderInfoModel
    {
        public OrderDirection OrderDirection { get; set; }
        public string PriceFormatted { get; set; }
        /// <summary>
        /// Bid maps to DataFall, Ask to DataRise, and anything else to an empty string rather than
        /// null.
        /// </summary>
        public string ValueBrushKey {
            get {
                switch (OrderDirection) {
                    case OrderDirection.Bid:
                        return BrushKeys.DataFall;
                    case OrderDirection.Ask:
                        return BrushKeys.DataRise;
                    default:
                        return string.Empty;
                }
            }
        }
        public string PercentageFormatted { get; set; }
        public string PercentageBrushKey { get; set; }
        public int Total { get; set; }
        public int BiggerThan { get; set; }
    }
}
