/*
 * Builds the display row for one large trade and, on request, a remark describing the order behind
 * it. The constructor turns the raw trade record into a time, an amount in 万元, a direction label,
 * and a price tagged with a limit-up or limit-down marker. That tagging uses limit prices, market
 * and filter amount held in static fields that every row shares. ReqOrderAsync or DoRequestAsync
 * fetch order detail text when none is cached on the trade record. InitOther parses its JSON into
 * the remark, stores it in other, which raises PropertyChanged so bound views update, and caches
 * the text back on the record.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Weldalio.Sdk.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using static Weldalio.Sdk.Misc.converter;
using Weldalio.DataModel.Business;
using static Weldalio.Core.DataCenterExtension;

namespace Weldalio.Widgets {

    public class BigTradeTableClass : INotifyPropertyChanged {
        [Display(Name = "时间")]
        public string time { get; set; }

        [Display(Name = "方向")]
        public string fang_xiang { get; set; }

        [Display(Name = "金额")]
        public string money { get; set; }

        [Display(Name = "平均成本")]
        public string ave { get; set; }

        /// <summary>
        /// Only this property notifies, because it is the one filled in after the row is created,
        /// once order detail has been parsed.
        /// </summary>
        [Display(Name = "备注")]
        public string other {
            get => _Other;
            set {
                _Other = value;
                OnPropertyChanged("other");
            }
        }
        private string _Other = string.Empty;
        private bool IsInit;
        /// <summary>
        /// These fields are static, so every row uses the same security, limit prices and filter.
        /// While the limit prices are NaN, no row is tagged limit-up or limit-down, because NaN
        /// formats as text that no price string matches.
        /// </summary>
        public static Security security = Security.BadSecurity;
        public static double UplimitPrice = double.NaN;
        public static double LowlimitPrice = double.NaN;
        /// <summary>
        /// Threshold in 万元 units: InitOther multiplies it by 10000, so the default 30 means a
        /// single counter-side tick must exceed 300000 to be mentioned.
        /// </summary>
        public static double FilterMoney = 30;
        public event PropertyChangedEventHandler PropertyChanged;
        public long OrderBuyNum;
        public long OrderSellNum;
        public DateTime Time;
        public per_trade_data_struct superdata;
        public BigTradeTableClass(DateTime time, per_trade_data_struct data
            , uint decimaldigits) {
            superdata = data;
            Time = time;
            this.time = Time.ToString("HH:mm:ss");
            // The amount is shown in units of 10000 with no decimals; for example, a money value
            // of 1234000 becomes "123万元".
            money = (data.money / 10000).ToString("F0") + "万元";
            fang_xiang = GetFangxiang();

            // Prices are compared as strings formatted to the same number of decimals, so with two
            // digits a price of 10.999 formats as "11.00" and matches a limit of 11.00. The
            // limit-up check runs first.
            string strNowPri = superdata.price.ToString("F" + decimaldigits);
            if (strNowPri == UplimitPrice.ToString("F" + decimaldigits))//涨停
            {
                ave = "(涨停)" + strNowPri;
            } else if (strNowPri == LowlimitPrice.ToString("F" + decimaldigits)) {
                ave = "(跌停)" + superdata.price.ToString("F" + decimaldigits);
            } else {
                ave = superdata.price.ToString("F" + decimaldigits) ?? "";
            }
        }

        /// <summary>
        /// Runs the request on a thread-pool task and cannot be awaited by its caller. Unlike
        /// ReqOrderAsync, it does nothing when order text is already cached, so a cached remark is
        /// not re-parsed.
        /// </summary>
        public async void DoRequestAsync() {
            await Task.Run(async () => {
                if (superdata.OrderText.Length <= 0) {
                    var v3 = await NewProtocol.DataCenter.RequsetOrderDetailV3(security, superdata.OrderNumber);
                    var rsp = new OrderDetailReplyData(v3);
                    if (!v3.IsBad) {
                        InitOther(rsp.data);
                    }
                }
            });
        }

        protected virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string GetFangxiang() {
            if (superdata.volclass == 1) {
                return "主动买入";
            } else if (superdata.volclass == 2) {
                return "被动买入";
            } else if (superdata.volclass == -1) {
                return "主动卖出";
            } else if (superdata.volclass == -2) {
                return "被动卖出";
            } else {
                return "";
            }
        }

        public async Task ReqOrderAsync() {
            if (superdata.OrderText.Length <= 0) {
                // The order is looked up by OrderNumber, which is the buy-side number for buy
                // directions and the sell-side one for sells; a bad reply leaves other unchanged.
                var v3 = await NewProtocol.DataCenter.RequsetOrderDetailV3(security, superdata.OrderNumber);
                var rsp = new OrderDetailReplyData(v3);
                if (!v3.IsBad) {
                    InitOther(rsp.data);
                }
            } else {
                // Cached text from an earlier successful parse is parsed again without a new
                // request.
                InitOther(superdata.OrderText);
            }
        }

        private string InitOther(string data) {
            // Only the last line of the reply is used, and within it only the text after the last
            // '\0'. That text must be a JSON object that may carry Order and Ticks; one with
            // neither yields an empty remark but still counts as a successful parse.
            string[] infos = data.Split('\n');
            string result1 = string.Empty;
            string result2 = string.Empty;
            string result3 = string.Empty;
            string ret = string.Empty;
            try {
                using JsonDocument jsonDoc = JsonDocument.Parse(infos[infos.Length - 1].Split('\0').Last());
                var root = jsonDoc.RootElement;
                bool hasTicks = root.TryGetProperty("Ticks", out var ticks);
                bool hasOrder = root.TryGetProperty("Order", out var order);
                int iVol = 0;
                double iPrice = 0.0;
                if (hasOrder) {
                    // Volume, Price and Time are read as strings and converted; a missing property
                    // or an unparsable number throws and lands in the catch.
                    string strVol = order.GetProperty("Volume").ToString();
                    string strPrice = order.GetProperty("Price").ToString();
                    string strTime = order.GetProperty("Time").ToString();
                    iVol = BidData.String2Int(strVol);
                    iPrice = Convert.ToDouble(strPrice);
                    long dtime = (Convert.ToInt64(strTime));
                    // Order total in 万元: for example, price 10.00 and volume 50000 give 10 × 50000
                    // / 10000 = "50".
                    string strTotal = (iPrice * iVol / 10000.0).ToString("F0");
                    DateTime dt = to_datetime(dtime, -8 * 3600, false);

                    // The limit-up tag needs an active buy, an order price exactly equal to the
                    // static UplimitPrice, and the ShenzhenStockA market.
                    if (superdata.volclass == 1 && iPrice == UplimitPrice && security.Market == Markets.ShenzhenStockA)//涨停
                    {
                        result1 = "【" + "涨停委托" + "】";
                    }
                    // For active trades on ShenzhenStockA, the order total is reported only when
                    // the order volume exceeds this trade's volume.
                    if (iVol > superdata.vol) {
                        if (superdata.volclass == 1 || superdata.volclass == -1) {
                            if (security.Market == Markets.ShenzhenStockA) {
                                if (superdata.volclass == 1)
                                    result2 = "【" + "总委买" + strTotal + "万元" + "】";
                                else if (superdata.volclass == -1)
                                    result2 = "【" + "总委卖" + strTotal + "万元" + "】";
                            }
                        }
                    }
                    // Passive trades on ShenzhenStockA always report the order time and total with
                    // no volume test; for them, only this block sets result2.
                    if (security.Market == Markets.ShenzhenStockA) {
                        if (superdata.volclass == 2)
                            result2 = "【" + "委托时间" + dt.ToString("HH:mm:ss") + "】" + "【总委买" + strTotal + "万元" + "】";
                        else if (superdata.volclass == -2)
                            result2 = "【" + "委托时间" + dt.ToString("HH:mm:ss") + "】" + "【总委卖" + strTotal + "万元" + "】";
                    }
                }

                Double realprice = 0.0;
                if (hasTicks) {
                    // Finds the largest single tick amount (price times volume) among counter-side
                    // ticks: VolClass 5 when this trade is an active buy, VolClass 1 when it is an
                    // active sell. Passive trades consider no ticks, and starting from 0 means
                    // only positive amounts count.
                    foreach (var f in ticks.EnumerateArray()) {
                        string strVol = f.GetProperty("Volume").ToString();
                        string strPrice = f.GetProperty("Price").ToString();
                        string strVolClass = f.GetProperty("VolClass").ToString();
                        int iVolsub = BidData.String2Int(strVol);
                        Double iPricesub = Convert.ToDouble(strPrice);
                        int iVolClass = BidData.String2Int(strVolClass);
                        Double tmpmoney = iPricesub * iVolsub;
                        if (tmpmoney > realprice) {
                            if (superdata.volclass == 1) {
                                if (iVolClass == 5)
                                {
                                    realprice = tmpmoney;
                                }
                            } else if (superdata.volclass == -1)//主动卖出
                              {
                                if (iVolClass == 1)
                                {
                                    realprice = tmpmoney;
                                }
                            }
                        }
                    }
                    // With the default FilterMoney of 30 the threshold is 300000, so a tick of
                    // 12.00 × 30000 = 360000 is reported as 36万元, while one of exactly 300000 is
                    // not.
                    double minimumFilterPrice = FilterMoney * 10000;
                    if (realprice > minimumFilterPrice)
                    {
                        string strPrice = (realprice / 10000).ToString("F0");

                        if (superdata.volclass == 1)
                            result3 = "【被动卖出" + strPrice+ "万元" + "】";
                        else if (superdata.volclass == -1)
                            result3 = "【被动买入" + strPrice + "万元" + "】";
                    }

                }

                ret = result1 + result2 + result3;
                this.other = ret;
                // Caching the raw text on the record lets ReqOrderAsync re-parse without a new
                // request. per_trade_data_struct is a class, so anyone holding the same record
                // sees the cached text.
                this.superdata.OrderText = data;
                IsInit = true;
            } catch (Exception) {
                // A parse failure clears the cache, so the next request fetches again, and leaves
                // other as it was.
                this.superdata.OrderText = string.Empty;
            }
            return ret;
        }
    }
}
