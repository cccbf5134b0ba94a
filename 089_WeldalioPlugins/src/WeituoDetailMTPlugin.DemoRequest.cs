/*
 * Fills the panels with fixed sample rows when IsL1DemoMode is on, and handles the periodic
 * refresh tick of the order panels. The two Get…Data methods yield tab-separated lines.
 * UpdateDemoDatas parses these into BidShowData rows and passes one row per panel to
 * FillOrderDataAsync, which writes the labels and picks their colours. HandlerRequestTick is the
 * RequestTimer handler; CreateWeiTuoDetailWidget wires it and sets the 2-second interval.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System.Collections.Generic;

namespace Weldalio.Plugins
{
    public partial class WeiTuoDetailMTPlugin
    {
        private void HandlerRequestTick(object sender, System.EventArgs e)
        {
            // Ticks do nothing while the order grid is hidden. Otherwise each order panel is asked
            // for its other data, and the calls are not awaited.
            if (!this._orderUniformGrid.IsVisible) return;

            foreach (OrderPanel panel in WTPanelsList)
            {
                panel.OtherDataRequestAsync();
            }
        }

        private void UpdateDemoDatas(IEnumerable<string> datas, List<OrderPanel> listPanel)
        {
            var currentDatas = new List<BidShowData>();
            foreach (string line in datas)
            {
                // A line is used only if it splits into exactly 7 tab-separated fields, taken in
                // order as time, direction text, price, volume, amount, the OtherLab text and
                // previous close. Any other line is skipped.
                var dp = line.Split('\t');
                if (dp.Length == 7)
                {
                    // Numbers are parsed with the invariant culture, so the decimal point reads
                    // the same under any system locale. The amount drops its 万 (ten thousand)
                    // suffix and is multiplied back: "477.31万" becomes 4773100.
                    currentDatas.Add(new BidShowData
                    {
                        DateTimeText = dp[0],
                        OrLabText = dp[1],
                        Price = double.Parse(dp[2], System.Globalization.CultureInfo.InvariantCulture),
                        Volume = double.Parse(dp[3], System.Globalization.CultureInfo.InvariantCulture),
                        Amount = double.Parse(dp[4].Replace("万", ""), System.Globalization.CultureInfo.InvariantCulture) * 10000,
                        CheDanDateTimeText = dp[5],
                        PreClose = double.Parse(dp[6], System.Globalization.CultureInfo.InvariantCulture)
                    });
                }
            }

            var index = 0;
            var length = currentDatas.Count;
            foreach (var orderPanel in listPanel)
            {
                // Panels beyond the number of sample rows repeat the last row, so every panel
                // shows something.
                if (index < length)
                {
                    var data = currentDatas[index];
                    FillOrderDataAsync(orderPanel, data.DateTimeText, data.OrLabText, data.Price, data.Volume,
                        data.Amount, data.PreClose, data.CheDanDateTimeText);
                }
                else
                {
                    var data = currentDatas[currentDatas.Count - 1];
                    FillOrderDataAsync(orderPanel, data.DateTimeText, data.OrLabText, data.Price, data.Volume,
                       data.Amount, data.PreClose, data.CheDanDateTimeText);
                }
                index++;
            }
            // The CheDan manager's maximum is set to twice the panel count, whichever panel list
            // was just filled.
            CDManger.maximum = listPanel.Count * 2;
        }

        private void FillOrderDataAsync(OrderPanel orderPanel, string datetime, string orLstr,
            double price, double volume, double money, double preclose, string chedanTime)
        {

            orderPanel.TimeLab.Text = datetime;

            var uFontcolor = BrushKeys.DataFieldValue;
            // Direction text containing 买 (buy) takes the rise colour and 卖 (sell) the fall
            // colour. Anything else keeps the neutral value colour, which money, direction and
            // volume then share.
            if (orLstr.Contains("买"))
            {
                uFontcolor = BrushKeys.DataRise;
            }
            else if (orLstr.Contains("卖"))
            {
                uFontcolor = BrushKeys.DataFall;
            }

            orderPanel.OrLab.Text = orLstr;
            orderPanel.CountLab.Text = volume.ToString("F0");
            // A money label narrower than 60 shows no decimals; a wider one shows two.
            orderPanel.MoneyLab.Text = Weldalio.Widgets.BidData.StringNumber(money, orderPanel.MoneyLab.Width < 60 ? 0 : 2);

            orderPanel.MoneyLab.SetForegroundKey(uFontcolor);
            orderPanel.OrLab.SetForegroundKey(uFontcolor);
            orderPanel.CountLab.SetForegroundKey(uFontcolor);

            // The price colour comes from comparing price with previous close and does not depend
            // on direction.
            orderPanel.PriceLab.SetForegroundKey(Weldalio.Widgets.BidData.GetBrushKey(price, preclose));
            orderPanel.PriceLab.Text = price.ToString("F2");
            orderPanel.OtherLab.Text = chedanTime;
        }

        /// <summary>
        /// Sample rows for the CheDan list; the sixth field is a second time, shown in OtherLab.
        /// </summary>
        private static IEnumerable<string> GetFakeCheDanData()
        {
            yield return "9:40:09\t委买\t253.89\t3000\t7616.70万\t9:30:01\t250";
            yield return "9:40:09\t委买\t253.89\t3000\t7616.70万\t9:30:01\t250";
            yield return "9:40:09\t委买\t253.89\t3000\t7616.70万\t9:30:01\t250";
            yield return "9:40:20\t委卖\t253.89\t188\t477.31万\t9:30:01\t250";
            yield return "9:40:20\t委卖\t253.88\t188\t477.29万\t9:40:19\t250";
            yield return "9:40:20\t委卖\t253.87\t188\t477.28万\t9:40:19\t250";
            yield return "9:40:21\t委卖\t253.86\t188\t477.26万\t9:40:20\t250";
            yield return "9:40:21\t委卖\t253.85\t188\t477.24万\t9:40:20\t250";
            yield return "9:40:21\t委卖\t253.84\t188\t477.22万\t9:40:20\t250";
            yield return "13:30:08\t买入\t230.00\t2609\t6000.70万\t13:30:00\t250";
            yield return "13:30:10\t买入\t231.00\t2598\t6001.38万\t13:30:09\t250";
            yield return "13:32:30\t买入\t235.00\t2554\t6001.90万\t13:32:00\t250";
            yield return "13:35:05\t买入\t238.00\t2552\t6002.36万\t13:34:30\t250";
            yield return "13:40:30\t买入\t240.00\t2500\t6000.00万\t13:35:30\t250";
            yield return "13:40:30\t买入\t240.00\t2500\t6000.00万\t13:35:30\t250";
        }
        /// <summary>
        /// Sample rows for the order list; the sixth field is a status text, shown in OtherLab.
        /// </summary>
        private static IEnumerable<string> GetFakeWeituoData()
        {
            yield return "9:30:01\t委买\t253.89\t3000\t7616.70万\t成交\t250";
            yield return "9:30:01\t委买\t253.89\t3000\t7616.70万\t部成\t250";
            yield return "9:30:01\t委买\t253.89\t3000\t7616.70万\t排队\t250";
            yield return "9:40:05\t委卖\t253.89\t188\t477.31万\t成交\t250";
            yield return "9:40:05\t委卖\t253.88\t188\t477.29万\t成交\t250";
            yield return "9:40:06\t委卖\t253.87\t188\t477.28万\t成交\t250";
            yield return "9:40:06\t委卖\t253.86\t188\t477.26万\t成交\t250";
            yield return "9:40:06\t委卖\t253.85\t188\t477.24万\t成交\t250";
            yield return "9:40:07\t委卖\t253.84\t188\t477.22万\t成交\t250";
            yield return "13:56:32\t买入\t240.00\t1998\t4795.20万\t成交\t250";
            yield return "13:57:02\t买入\t240.00\t1998\t4795.20万\t成交\t250";
            yield return "13:57:45\t买入\t240.00\t1998\t4795.20万\t成交\t250";
            yield return "14:29:32\t买入\t245.00\t1998\t4895.10万\t成交\t250";
            yield return "14:30:08\t买入\t253.89\t1998\t5072.72万\t成交\t250";
            yield return "14:30:08\t买入\t253.89\t1998\t5072.72万\t成交\t250";
        }
    }
}
