/*
 * Converts reply text into the trading model types and converts order fields back into outgoing
 * codes. Key=value replies are parsed into a dictionary by CheckValue, which also reports a
 * retcode failure; GetAssetInfo reads such a dictionary. Row replies come as string arrays, and
 * each Get* method reads fixed column positions, maps exchange code strings through GetExchange
 * and normalises symbols through GetSymbol. ToDisplayCode widens a three-digit CZCE month back to
 * four digits, and ToOrderSide and ToOffset produce the codes for an order. Every member is static
 * and no state is shared between calls.
 */
using Flight.Base;
using Flight.TradeCore.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flight.TradeCore.Simulation
{
    public static class MNConvert
    {
        /// <summary>
        /// Parses newline-separated key=value rows into dic and returns false only when a retcode
        /// key is present with a value other than "1".
        /// </summary>
        public static bool CheckValue(string value, out Dictionary<string, string> dic, out string errorMsg)
        {
            errorMsg = "";
            dic = new Dictionary<string, string>();
            // Null, empty or blank input counts as success with an empty dictionary.
            if (string.IsNullOrWhiteSpace(value))
            {
                return true;
            }

            var array = value.Split('\n');
            foreach(var row in array)
            {
                // Only the first two parts are kept, so a value containing '=' is cut at its
                // second '='. Rows without any '=' are skipped.
                var columns = row.Split('=');
                if(columns.Count() >= 2)
                {
                    // A key that appears twice makes Add throw ArgumentException.
                    dic.Add(columns[0], columns[1]);
                }
            }

            // A missing retcode counts as success. On failure, retmsg must exist or the indexer
            // throws KeyNotFoundException.
            if(dic.ContainsKey("retcode") && dic["retcode"] != "1")
            {
                errorMsg = dic["retmsg"];
                // Replace removes every occurrence of the prefix, not only a leading one.
                errorMsg = errorMsg.Replace("柜台：", "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the symbol with a four-digit year-month suffix for CZCE contracts whose digits
        /// form a number below 1000. Any other symbol is returned unchanged.
        /// </summary>
        public static string ToDisplayCode(SendOrderArg arg)
        {
            // Keeps only the letters, which become the product prefix of the result.
            var code = Regex.Replace(arg.Symbol, "[0-9]", "", RegexOptions.IgnoreCase);
            if(arg.Exchange == Exchange_F.CZCE)
            {
                var date = Regex.Replace(arg.Symbol, "[a-z]", "", RegexOptions.IgnoreCase);
                int tmp = 0;
                // A four-digit suffix fails the under-1000 test and falls through to the unchanged
                // symbol.
                if (int.TryParse(date, out tmp) && tmp < 1000)
                {
                    int now = 0;
                    int.TryParse(DateTime.Now.ToString("yyMM"), out now);
                    // Keeps the thousands of the current yyMM value and adds the three digits. If
                    // that is below now, the next thousand is used. For example, now 1250 and
                    // digits 105 give 1000 + 105 = 1105, which is below 1250, so the result is
                    // 2105.
                    tmp = (now / 1000) * 1000 + tmp;
                    if(tmp < now)
                    {
                        tmp += 1000;
                    }

                    return code + tmp.ToString();
                }           
            }

            return arg.Symbol;
        }

        /// <summary>
        /// For CZCE, drops the first digit of a four-digit suffix. For example, "AB2105" gives the
        /// digits "2105", and the result is "AB" + "105" = "AB105".
        /// </summary>
        public static string GetSymbol(string code, Exchange_F exchange)
        {
            if(exchange == Exchange_F.CZCE)
            {
                var date = Regex.Replace(code, "[a-z]", "", RegexOptions.IgnoreCase);
                // Three or fewer digits are already in short form and are returned as given.
                if(date.Length <= 3)
                {
                    return code;
                }
                return Regex.Replace(code, "[0-9]", "", RegexOptions.IgnoreCase) + date.Substring(1, 3);
            }

            return code;
        }


        /// <summary>
        /// Builds an AssetInfo from a reply dictionary and repeats the retcode check so it can be
        /// used on its own.
        /// </summary>
        public static ResultInfo<AssetInfo> GetAssetInfo(Dictionary<string, string> dic)
        {
            if (dic.ContainsKey("retcode") && dic["retcode"] != "1")
            {
                // Failure is returned as code -1 with the reply's message and no data.
                return new ResultInfo<AssetInfo>(-1, dic["retmsg"], null);
            }

            var asset = new AssetInfo();
            // Each key is read with the indexer, so a reply missing any of these keys throws
            // KeyNotFoundException.
            asset.Available = dic["kyzj"].ToDouble();
            asset.Withdraw = asset.Available;
            asset.CloseProfit = dic["pcyk"].ToDouble();
            asset.Commission = dic["sxf"].ToDouble();
            asset.Currency = Currency.RMB;
            asset.CurrentBalance = dic["dqqy"].ToDouble();
            asset.DropIncome = dic["dsyk"].ToDouble();
            asset.FrozenMargin = dic["gdbzj"].ToDouble();
            asset.InBalance = dic["crj"].ToDouble();
            asset.Margin = dic["bzj"].ToDouble();
            asset.PreBalance = dic["qcqy"].ToDouble();

            // Frozen commission is taken as what the balance leaves over. FrozenBalance is not set
            // in this method, so it keeps the value AssetInfo starts with. For example, 1000 − 50
            // − 300 − 100 − 0 − 500 = 50.
            asset.FrozenCommission = asset.CurrentBalance - asset.DropIncome - asset.Margin - asset.FrozenMargin - asset.FrozenBalance - asset.Available;
            return new ResultInfo<AssetInfo>(0, "OK", asset);
        }

        public static PositionInfo GetPosition(string[] array)
        {
            // Rows with fewer than 14 columns produce null rather than a partial position.
            if(array.Count() < 14)
            {
                return null;
            }

            PositionInfo position = new PositionInfo();
            position.Exchange = GetExchange(array[11]);
            position.Symbol = GetSymbol(array[0], position.Exchange);
            // Any side text other than "多" is treated as short.
            position.PosSide = array[2] == "多" ? PosSide.Long : PosSide.Short;
            var frozen = array[3].ToInt();
            position.Position = array[4].ToInt();
            // Frozen is derived as the total in column 4 minus the count in column 3.
            position.Frozen = position.Position - frozen;
            position.DropIncomeFloat = array[5].ToDouble();
            position.OpenAvgPrice = array[6].ToDouble();
            var yesterday = array[9].ToInt();
            position.TodayPositon = array[10].ToInt();

            // On CFFEX and DCE, frozen lots are charged against today's lots first and the result
            // is clamped at zero. For example, today 4 and frozen 7 give 0.
            if(position.Exchange == Exchange_F.CFFEX || position.Exchange == Exchange_F.DCE)
            {
                position.TodayEnablePosition = Math.Max(0, position.TodayPositon - position.Frozen);
            }
            else
            {
                // On the other exchanges, frozen lots use up the yesterday portion first. With 10
                // held and 4 today, frozen 7 exceeds the 6 from yesterday, giving 10 − 7 = 3,
                // while frozen 2 leaves all 4 of today's lots.
                position.TodayEnablePosition = position.Frozen > (position.Position - position.TodayPositon) ? (position.Position - position.Frozen) : position.TodayPositon;
            }
            
            position.HoldAvgPrice = array[13].ToDouble();

            return position;
        }

        public static OrderInfo GetOrderInfo(string[] array)
        {
            // Rows with fewer than 16 columns produce null.
            if (array.Count() < 16)
            {
                return null;
            }

            OrderInfo order = new OrderInfo();
            order.Exchange = GetExchange(array[12]);
            order.Symbol = GetSymbol(array[0], order.Exchange);

            Offset offset;
            OrderSide orderSide;
            GetOffsetAndSide(array[2], out offset, out orderSide);
            order.Offset = offset;
            order.OrderSide = orderSide;

            // The status is chosen by GetOrderStatus from the text in column 3.
            order.Status = GetOrderStatus(array[3], array[5].ToInt(), array[6].ToInt(), array[8].ToInt());
            order.Price = array[4].ToDouble();
            order.Quantity = array[5].ToInt();
            order.Filled = array[6].ToInt();

            // Convert.ToDateTime throws FormatException when column 7 is not a parsable date-time.
            order.OrderTime = Convert.ToDateTime(array[7]);
            order.OrderID = array[9];
            // The confirmation ID is the same value as the order ID.
            order.ComfirmID = order.OrderID;
            return order;
        }

        public static TradeInfo GetTradeInfo(string[] array)
        {
            if (array.Count() < 10)
            {
                return null;
            }

            TradeInfo trade = new TradeInfo();
            // Unlike positions and orders, the symbol is not passed through GetSymbol and no
            // exchange is set.
            trade.Symbol = array[0];

            Offset offset;
            OrderSide orderSide;
            GetOffsetAndSide(array[2], out offset, out orderSide);
            trade.Offset = offset;
            trade.OrderSide = orderSide;

            trade.Price = array[3].ToDouble();
            trade.Volume = array[4].ToInt();
            trade.ExecutionTime = Convert.ToDateTime(array[5]);
            trade.CloseProfit = array[6].ToDouble();
            trade.Fee = array[7].ToDouble();

            trade.OrderID = array[8];
            trade.ExecutionID = array[9];

            return trade;
        }

        /// <summary>
        /// There is no length check, so a row with fewer than 10 columns throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static ContractInfoEx GetContractInfo(string[] array)
        {
            ContractInfoEx info = new ContractInfoEx();
            info.ContractInfo = new ContractInfo();
            info.ContractInfo.Exchange = GetExchange(array[2]);
            info.ContractInfo.Symbol = GetSymbol(array[0], info.ContractInfo.Exchange);
            info.ContractInfo.ContractName = array[1];
            // Column 4 supplies both the long and the short margin ratio.
            info.ContractInfo.LongMarginRatio = array[4].ToDouble();
            info.ContractInfo.ShortMarginRatio = array[4].ToDouble();
            info.ContractInfo.Lots = array[5].ToInt();
            // Dashes are stripped so that a dashed date becomes a single integer of its digits.
            info.ContractInfo.OpenDate = array[6].Trim().Replace("-", "").ToInt();
            info.ContractInfo.ExpireDate = array[7].Trim().Replace("-", "").ToInt();
            info.ContractInfo.ProductClass = ProductClass.Futures;
            info.Commision = array[8].ToDouble();
            info.CommisionRate = array[9].ToDouble();
            return info;
        }

        public static ContractBank GetContractBank(string[] array)
        {
            // Rows with fewer than 11 columns produce null; only columns 0, 2 and 10 are read.
            if(array.Count() < 11)
            {
                return null;
            }

            return new ContractBank { BankID = array[0], BankAccount = array[2], BankName = array[10] };
        }

        public static TransferSerial GetTransfer(string[] array)
        {
            // Needs at least six columns, and column 6 is an optional error message. The serial ID
            // is the date from column 0 without '-' followed by the time from column 1 without
            // ':'.
            return new TransferSerial {
                TradeTime = Convert.ToDateTime(array[0] + " " + array[1]),
                BankAccount = array[2],
                TradeAmount = array[3].ToDouble(),
                TransferType = GetTransferType(array[5]),
                ErrorMsg = array.Count() > 6 ? array[6] : "",
                PlateSerialID = array[0].Replace("-","") + array[1].Replace(":","")
            };
        }

        public static TransferType GetTransferType(string value)
        {
            // Matches the in and out transfer words used beside the transfer IDs in FuncID. Any
            // other text gives Unkown.
            switch(value)
            {
                case "转入":
                    return TransferType.BankToBroker;
                case "转出":
                    return TransferType.BrokerToBank;
            }
            return TransferType.Unkown;
        }

        /// <summary>
        /// Parses '&amp;'-separated key=value pairs and returns kqje as a number. A repeated key
        /// makes Add throw.
        /// </summary>
        public static double GetBankBalance(string value)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            var array = value.Split('&');
            foreach (var row in array)
            {
                var columns = row.Split('=');
                if (columns.Count() >= 2)
                {
                    dic.Add(columns[0], columns[1]);
                }
            }

            string balanceStr;
            if(dic.TryGetValue("kqje", out balanceStr))
            {
                return balanceStr.ToDouble();
            }

            // A missing kqje returns 0, which looks the same as a real zero balance.
            return 0;
        }


        private static OrderSide GetOrderSide(string value)
        {
            return value == "1" ? OrderSide.SELL : OrderSide.BUY;
        }

        private static Offset GetOffset(string value)
        {
            if (value == "0")
            {
                return Offset.OPEN;
            }
            else if (value == "1")
            {
                return Offset.CLOSE;
            }
            return Offset.UNKNOWN;
        }

        /// <summary>
        /// Reads the side from the first character and the offset from the second. Defaults are
        /// SELL and UNKNOWN.
        /// </summary>
        private static void GetOffsetAndSide(string value, out Offset offset, out OrderSide orderSide)
        {
            offset = Offset.UNKNOWN;
            orderSide = OrderSide.SELL;

            // The text must have at least two characters, or indexing throws. Text not starting
            // with '买' stays SELL.
            if (value[0] == '买')
            {
                orderSide = OrderSide.BUY;
            }
            else if (value[1] == '卖')
            {
                orderSide = OrderSide.SELL;
            }

            // For example, "买开" gives BUY and OPEN, and "卖平" gives SELL and CLOSE.
            if (value[1] == '开')
            {
                offset = Offset.OPEN;
            }
            else if (value[1] == '平')
            {
                offset = Offset.CLOSE;
            }
        }

        private static OrderStatus GetOrderStatus(string value, int quantity, int filled, int canceled)
        {
            // Text that matches none of the branches stays UNKNOWN. Both "部成部撤" and "全撤" give
            // PartialCanceled.
            var status = OrderStatus.UNKNOWN;
            if (value == "全成")
            {
                status = OrderStatus.AllTraded;
            }
            else if (value == "部分成交")
            {
                status = OrderStatus.Partial;
            }
            else if (value == "部成部撤")
            {
                status = OrderStatus.PartialCanceled;
            }
            else if (value == "全挂")
            {
                status = OrderStatus.Placed;
            }
            else if (value == "废单")
            {
                status = OrderStatus.Rejected;
            }
            else if (value == "全撤")
            {
                status = OrderStatus.PartialCanceled;
            }
            return status;
        }

        private static Exchange_F GetExchange(string value)
        {
            // Maps the exchange code strings in replies to Exchange_F. Any unlisted code gives
            // INIT.
            switch (value)
            {
                case "5":
                    return Exchange_F.DCE;
                case "65":
                    return Exchange_F.CFFEX;
                case "66":
                    return Exchange_F.SHFE;
                case "67":
                    return Exchange_F.CZCE;
                case "129":
                    return Exchange_F.INE;
                default:
                    return Exchange_F.INIT;
            }
        }

        public static string ToOrderSide(OrderSide orderSide, Offset offset)
        {
            // Every offset other than OPEN, including UNKNOWN, produces the closing code for that
            // side.
            if (orderSide == OrderSide.BUY)
            {
                return offset == Offset.OPEN ? "4041" : "4044";
            }
            else
            {
                return offset == Offset.OPEN ? "4042" : "4043";
            }
        }

        public static int ToOffset(Offset offset)
        {
            // CLOSE and OPEN map back to the same 1 and 0 that GetOffset reads. Unlisted offsets
            // fall back to 0, the open code.
            switch (offset)
            {
                case Offset.OPEN:
                    return 0; 
                case Offset.CLOSE:
                    return 1;
                case Offset.CLOSETODAY:
                    return 2;
                case Offset.CLOSEYESTERDAY:
                    return 3;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Carries a ContractInfo together with the commission and commission rate read from columns 8
    /// and 9 by GetContractInfo.
    /// </summary>
    public class ContractInfoEx
    {
        public ContractInfo ContractInfo { get; set; }

        public double Commision { get; set; }
        public double CommisionRate { get; set; }
    }
}
