/*
 * Builds the platform's account, position, order, trade, contract, commission, bank and transfer
 * objects from string dictionaries keyed by interface field names, and turns order side and offset
 * back into the codes the interface takes. Each Get builder reads its fields with the dictionary
 * indexer, so a missing required key throws KeyNotFoundException; only keys read through
 * TryGetValue are optional. Builders that carry an instrument resolve the exchange with
 * GetExchange first and then pass it to GetSymbol, since the symbol rewrite depends on the
 * exchange. Names and status messages go through DecodeBase64, and the private converters map the
 * interface's enumeration strings onto platform enums.
 */
using Flight.Base;
using Flight.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// Static so that GetSymbol, GetContractCommision, ToOrderSide, ToOffset and DecodeBase64 can
    /// be called as extension methods on their first argument.
    /// </summary>
    static class SimTradeConvert
    {
        /// <summary>
        /// 郑商所合约代码只保留三位数字，如 SR2001 转为 SR001
        /// </summary>
        /// <param name="code"></param>
        /// <param name="exchange"></param>
        /// <returns></returns>
        public static string GetSymbol(this string code, Exchange_F exchange)
        {
            // Only Exchange_F.CZCE codes are rewritten; every other exchange, including the 0 that
            // GetExchange returns for an unknown one, passes the code through unchanged.
            if (exchange == Exchange_F.CZCE)
            {
                // Strips ASCII letters in either case, leaving the digits and any other
                // characters; for SR001 this leaves 001.
                string ex = Regex.Replace(code, @"[a-z]", "", RegexOptions.IgnoreCase);

                // A code that already has three or fewer digits, such as SR001, is returned as is,
                // which makes the rewrite safe to apply twice.
                if (ex.Length <= 3) //不超过三位数字
                    return code;
                // Keeps the letters and takes the three characters after the first digit, so with
                // five digits only positions two to four survive: AB12345 becomes AB234.
                return Regex.Replace(code, @"[0-9]", "", RegexOptions.IgnoreCase) + ex.Substring(1, 3);
            }
            else
                return code;
        }

        #region 资金账户

        /// <summary>
        /// Copies the account's balance and fund fields one to one; every key read here is
        /// required, and the currency is set to CNY regardless of the input.
        /// </summary>
        public static AssetInfo GetAssetInfo(Dictionary<string, string> dic)
        {
            AssetInfo assetInfo = new AssetInfo();
            assetInfo.Available = dic["available"].ToDouble(0);
            assetInfo.Withdraw = dic["withdraw_quota"].ToDouble(0);
            assetInfo.CloseProfit = dic["close_profit"].ToDouble(0);
            assetInfo.Commission = dic["commission"].ToDouble(0);
            assetInfo.FrozenCommission = dic["frozen_commission"].ToDouble(0);
            assetInfo.Currency = Currency.CNY;
            assetInfo.CurrentBalance = dic["balance"].ToDouble(0);
            assetInfo.DropIncome = dic["position_profit"].ToDouble(0);
            assetInfo.Margin = dic["curr_margin"].ToDouble(0);
            assetInfo.FrozenMargin = dic["frozen_margin"].ToDouble(0);
            assetInfo.InBalance = dic["deposit"].ToDouble(0);
            assetInfo.OutBalance = dic["withdraw"].ToDouble(0);
            assetInfo.PreBalance = dic["pre_balance"].ToDouble(0);
            return assetInfo;
        }


        #endregion

        #region 持仓

        /// <summary>
        /// 设置持仓
        /// </summary>
        /// <param name="dic"></param>
        public static PositionInfo GetPosition(Dictionary<string, string> dic)
        {
            // The exchange is resolved before the symbol because GetSymbol needs it to decide
            // whether to shorten the code.
            PositionInfo positionInfo = new PositionInfo();
            positionInfo.Exchange = GetExchange(dic["exchange_id"]);
            positionInfo.Symbol = GetSymbol(dic["instrument_id"], positionInfo.Exchange);
            positionInfo.PosSide = GetPosSide(dic["posi_direction"]);
            positionInfo.Position = dic["position"].ToInt(0);
            // GetPosSide yields only Long or Short, so exactly one of these branches sets Frozen;
            // the long side reads short_frozen and the short side reads long_frozen.
            if (positionInfo.PosSide == PosSide.Long)
            {
                positionInfo.Frozen = dic["short_frozen"].ToInt(0);
            }
            else if (positionInfo.PosSide == PosSide.Short)
            {
                positionInfo.Frozen = dic["long_frozen"].ToInt(0);
            }
            positionInfo.TodayPositon = dic["today_position"].ToInt(0);
            // For SHFE and INE the closable today volume is today's position less the frozen
            // volume, floored at 0: today 4, frozen 7 gives 0. Elsewhere frozen volume is counted
            // against yesterday's part first: position 10, today 4 leaves 6 old; frozen 2 keeps
            // all 4 today, while frozen 7 exceeds 6 and gives 10 - 7 = 3.
            if (positionInfo.Exchange == Exchange_F.SHFE || positionInfo.Exchange == Exchange_F.INE)
                positionInfo.TodayEnablePosition = Math.Max(0, positionInfo.TodayPositon - positionInfo.Frozen);
            else
                positionInfo.TodayEnablePosition = positionInfo.Frozen > positionInfo.Position - positionInfo.TodayPositon ?  positionInfo.Position - positionInfo.Frozen : positionInfo.TodayPositon;
            positionInfo.Margin = dic["use_margin"].ToDouble(0);
            positionInfo.DropIncome = dic["position_profit"].ToDouble(0);
            positionInfo.OpenAvgPrice = dic["open_cost"].ToDouble(0);
            positionInfo.HoldAvgPrice = dic["position_cost"].ToDouble(0);
            return positionInfo;
        }
        #endregion

        #region 订单

        /// <summary>
        /// 设置订单
        /// </summary>
        /// <param name="dic"></param>
        public static OrderInfo GetOrderInfo(Dictionary<string, string> dic)
        {
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.Exchange = GetExchange(dic["exchange_id"]);
            orderInfo.Symbol = GetSymbol(dic["instrument_id"], orderInfo.Exchange);
            orderInfo.Offset = GetOffset(dic["comb_offset_flag"]);
            orderInfo.OrderSide = GetOrderSide(dic["direction"]);

            // The submit status is passed along because cancelled orders are split into InValid or
            // CanceledAll by it.
            orderInfo.Status = ConvertOrderStatus(dic["order_status"],dic["order_submit_status"]);
            if (orderInfo.Status == OrderStatus.InValid)
            {
                // The status message is decoded only for rejected orders, so Note stays unset for
                // every other status.
                orderInfo.Note = DecodeBase64(dic["status_msg"]);
            }
            orderInfo.Price = dic["limit_price"].ToDouble(0);
            orderInfo.Quantity = dic["volume_total_original"].ToInt(0);
            orderInfo.Filled = dic["volume_traded"].ToInt(0);
            DateTime insertTime;
            // A missing or unparsable insert time leaves OrderTime at its default instead of
            // throwing.
            if (DateTime.TryParse(dic["insert_time"], out insertTime))
            {
                orderInfo.OrderTime = insertTime;
            }
            orderInfo.OrderID = dic["order_sys_id"];
            // The confirm id reuses the exchange order id, so both identify the same order
            // downstream.
            orderInfo.ComfirmID = orderInfo.OrderID;
            return orderInfo;
        }

       
        #endregion

        #region 成交

        /// <summary>
        /// 设置成交
        /// </summary>
        /// <param name="dic"></param>
        public static TradeInfo GetTradeInfo(Dictionary<string, string> dic)
        {
            // Unlike orders, the trade time uses Convert.ToDateTime, which throws FormatException
            // on text it cannot parse.
            TradeInfo tradeInfo = new TradeInfo();
            tradeInfo.Exchange = GetExchange(dic["exchange_id"]);
            tradeInfo.Symbol = GetSymbol(dic["instrument_id"], tradeInfo.Exchange);
            tradeInfo.Offset = GetOffset(dic["offset_flag"]);
            tradeInfo.OrderSide = GetOrderSide(dic["direction"]);
            tradeInfo.Price = dic["price"].ToDouble(0);
            tradeInfo.Volume = dic["volume"].ToInt(0);
            tradeInfo.ExecutionTime = Convert.ToDateTime(dic["trade_time"]);

            string closeProfit;
            // Close profit and commission are optional; when absent, CloseProfit and Fee keep the
            // values a new TradeInfo starts with.
            if (dic.TryGetValue("close_profit", out closeProfit))
            {
                tradeInfo.CloseProfit = closeProfit.ToDouble(0);
            }

            string comision;
            if (dic.TryGetValue("commission", out comision))
            {
                tradeInfo.Fee = comision.ToDouble(0);
            }

            tradeInfo.OrderID = dic["order_sys_id"];
            tradeInfo.ExecutionID = dic["trade_id"];
            // The trade id serves as both ExecutionID and ConfirmID.
            tradeInfo.ConfirmID = tradeInfo.ExecutionID;
            return tradeInfo;
        }
        #endregion

        #region 合约信息

        public static ContractInfo GetContractInfo(Dictionary<string, string> dic)
        {
            // Instrument name is decoded from Base64 text, and ProductClass is always set to
            // Future regardless of the input.
            ContractInfo contractInfo = new ContractInfo();
            contractInfo.Exchange = SimTradeConvert.GetExchange(dic["exchange_id"]);
            contractInfo.Symbol = SimTradeConvert.GetSymbol(dic["instrument_id"], contractInfo.Exchange);
            contractInfo.ContractName = DecodeBase64(dic["instrument_name"]);
            contractInfo.LongMarginRatio = dic["long_margin_ratio"].ToDouble(0);
            contractInfo.ShortMarginRatio = dic["short_margin_ratio"].ToDouble(0);
            contractInfo.Lots = dic["volume_multiple"].ToInt(0) ;
            contractInfo.PricStep = dic["price_tick"].ToDouble(0);
            // Dates in yyyy-MM-dd form lose their dashes and become the eight-digit integer
            // yyyyMMdd; surrounding spaces are trimmed first.
            contractInfo.CreateDate = dic["create_date"].Trim().Replace("-","").ToInt(0);//设置合约的创建日期
            contractInfo.OpenDate = dic["open_date"].Trim().Replace("-", "").ToInt(0);//设置合约的开始交易日期
            contractInfo.ExpireDate = dic["expire_date"].Trim().Replace("-", "").ToInt(0);//设置合约的终止交易日期
            contractInfo.StartDelivDate = dic["start_deliv_date"].Trim().Replace("-", "").ToInt(0);//设置开始交割日
            contractInfo.EndDelivDate = dic["end_deliv_date"].Trim().Replace("-", "").ToInt(0);//设置结束交割日
            contractInfo.ProductClass = ProductClass.Future;//设置期货类型
            return contractInfo;
        }
        #endregion 

        #region 合约手续费


        public static ContractCommision GetContractCommision(this Dictionary<string, string> dic)
        {
            // Extension on the dictionary; maps the six open, close and close-today rates, by
            // money and by volume, one to one.
            var contractCommision = new ContractCommision();
            contractCommision.Exchange = SimTradeConvert.GetExchange(dic["exchange_id"]);
            contractCommision.Symbol = SimTradeConvert.GetSymbol(dic["instrument_id"], contractCommision.Exchange);
            contractCommision.OpenRatioByMoney = dic["open_ratio_by_money"].ToDouble(0);
            contractCommision.OpenRatioByVolume = dic["open_ratio_by_volume"].ToDouble(0);
            contractCommision.CloseRatioByMoney = dic["close_ratio_by_money"].ToDouble(0);
            contractCommision.CloseRatioByVolume = dic["close_ratio_by_volume"].ToDouble(0);
            contractCommision.CloseTodayRatioByMoney = dic["close_today_ratio_by_money"].ToDouble(0);
            contractCommision.CloseTodayRatioByVolume = dic["close_today_ratio_by_volume"].ToDouble(0);
            return contractCommision;
        }


        #endregion

        #region 银期账户信息

        /// <summary>
        ///银期账户信息
        ///</summary>
        public static ContractBank GetContractBank(Dictionary<string, string> dic)
        {
            // Only bank_id is required; account and name are filled only when present, and the
            // name is Base64-decoded.
            ContractBank bankInfo = new ContractBank();

            bankInfo.BankID = dic["bank_id"];

            string bank_account;
            if (dic.TryGetValue("bank_account", out bank_account))
            {
                bankInfo.BankAccount = bank_account;
            }
            string bank_name;
            if (dic.TryGetValue("bank_name", out bank_name))
            {
                bankInfo.BankName = DecodeBase64(bank_name);
            }

            return bankInfo;
        }

        #endregion

        #region 银期转账流水

        public static TransferSerial GetTransfer(Dictionary<string, string> dic)
        {
            // The transfer direction string is mapped by GetTransferType, with unknown values
            // becoming TransferType.None.
            TransferSerial transfer = new TransferSerial();
            transfer.TransferType = GetTransferType(dic["transfer_direction"]);
            DateTime tradeTime;
            // Trading day and time are joined with a space before parsing; if the result is not a
            // valid date, TradeTime keeps its default.
            if (DateTime.TryParse(dic["trading_day"] + " " + dic["trade_time"], out tradeTime))
            {
                transfer.TradeTime = tradeTime;
            }
            transfer.BankID = dic["bank_id"];
            transfer.BankName = DecodeBase64(dic["bank_name"]);
            transfer.BankAccount = dic["bank_account"];
            transfer.TradeAmount = dic["trade_amount"].ToDouble(0);
            transfer.PlateSerialID = dic["plate_serial"];
            var errorNo = dic["error_id"].ToInt(0);
            // A zero error id marks the transfer Confirmed and any other value marks it Reject,
            // while the raw number and message are kept as well.
            transfer.EntrustStatus = errorNo == 0 ? EntrustStatus.Confirmed : EntrustStatus.Reject;
            transfer.ErrorNo = errorNo;
            transfer.ErrorMsg = dic["error_msg"];
            return transfer;
        }

        /// <summary>
        /// 转账方向转换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TransferType GetTransferType(string value)
        {
            // Matches the whole string exactly and case-sensitively; anything else, including
            // null, falls to None.
            switch (value)
            {
                case "TransDirection_BankToFuture":
                    return TransferType.BankToFuture;
                case "TransDirection_FutureToBank":
                    return TransferType.FutureToBank;
                case "TransDirection_BankBalance":
                    return TransferType.BankBalance;
                default:
                    return TransferType.None;
            }
        }
        #endregion

        #region 银行账户信息

        /// <summary>
        /// 银行账户信息转换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double GetBankBalance(string value)
        {
            // Parses an ampersand-separated list of key=value pairs and returns the value under
            // kqje as a number, or 0 when that key is absent.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (var item in value.Split('&'))
            {
                // Pairs without an equals sign are skipped; a value containing a second equals
                // sign keeps only the part before it, so a=b=c stores b.
                string[] kv = item.Split('=');
                if (kv.Count() >= 2)
                {
                    // Add throws ArgumentException if the same key appears twice in the input.
                    dict.Add(kv[0], kv[1]);
                }
            }
            string kqje;
            if (dict.TryGetValue("kqje", out kqje))
            {
                return kqje.ToDouble(0);
            }

            return 0;
        }
        #endregion

        #region 类型转换

        /// <summary>
        /// Any value other than the short direction string, including null or an unknown value,
        /// counts as Long.
        /// </summary>
        private static PosSide GetPosSide(string value)
        {
            return value == "PosiDirectionType_Short" ? PosSide.Short : PosSide.Long;
        }

        /// <summary>
        /// Only the exact buy string gives Long; everything else is treated as Short.
        /// </summary>
        private static OrderSide GetOrderSide(string value)
        {
            return (value == "ActionType_BUY") ? OrderSide.Long : OrderSide.Short;
        }


        /// <summary>
        /// Accepts either the digit code or the full enumeration name for each offset, so 3 and
        /// OffsetFlagType_CloseToday both give CloseToday; unmatched input gives Offset.None.
        /// </summary>
        private static Offset GetOffset(string value)
        {
            if ("0" == value || "OffsetFlagType_Open" == value)
            {
                return Offset.Open;
            }
            else if ("1" == value || "OffsetFlagType_Close" == value)
            {
                return Offset.Close;
            }
            else if ("2" == value || "OffsetFlagType_ForceClose" == value)
            {
                return Offset.ForceClose;
            }
            else if ("3" == value || "OffsetFlagType_CloseToday" == value)
            {
                return Offset.CloseToday;
            }
            else if ("4" == value || "OffsetFlagType_CloseYesterday" == value)
            {
                return Offset.CloseYesterday;
            }
            else if ("5" == value || "OffsetFlagType_ForceOff" == value)
            {
                return Offset.ForceOff;
            }
            else if ("6" == value || "OffsetFlagType_LocalForceClose" == value)
            {
                return Offset.LocalForceClose;
            }
            return Offset.None;
        }
        private static OrderStatus ConvertOrderStatus(string value, string submitStatus)
        {
            // Starts from -1 cast to OrderStatus, which is what the method returns for an
            // unrecognised status string and for the unknown status with a submit status other
            // than 0.
            var result = (OrderStatus)(-1);
            if (value == "OrderStatusType_ALL_TRADED")
            {
                result = OrderStatus.FullyFilled;
            }
            else if (value == "OrderStatusType_PART_TRADED")
            {
                result = OrderStatus.PartiallyFilled;
            }
            else if (value == "OrderStatusType_INIT")
            {
                result = OrderStatus.PendingSubmit;
            }
            else if (value == "OrderStatusType_PROCESSING")
            {
                result = OrderStatus.Submitted;
            }
            else if (value == "OrderStatusType_READY")
            {
                result = OrderStatus.PendingCancel;
            }
            else if (value == "OrderStatusType_INVALID")
            {
                result = OrderStatus.InValid;
            }
            else if (value == "OrderStatusType_PART_CANCELLED")
            {
                result = OrderStatus.CanceledAll;
            }
            else if (
                value == "OrderStatusType_ALL_CANCELLED" ||
                value == "OrderStatusType_INTERNAL_CANCELLED")
            {
                // A cancelled order whose submit status is 4, 5 or 6 is reported as InValid rather
                // than CanceledAll, and GetOrderInfo then decodes its status message.
                if (submitStatus == "4" || submitStatus == "5" || submitStatus == "6")
                {
                    result = OrderStatus.InValid;
                }
                else
                {
                    result = OrderStatus.CanceledAll;
                }
            }
            else if (value == "OrderStatusType_NotTouched")
            {
                result = OrderStatus.PendingSubmit;
            }
            else if (value == "OrderStatusType_Touched")
            {
                result = OrderStatus.Submitted;
            }
            else if (value == "OrderStatusType_Unknown")
            {
                // The unknown status becomes Submitted only when the submit status is 0; otherwise
                // the -1 starting value is returned.
                if (submitStatus == "0")
                {
                    result = OrderStatus.Submitted;
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts either a numeric code or the exchange's short name for each exchange; matching
        /// is exact and case-sensitive.
        /// </summary>
        private static Exchange_F GetExchange(string value)
        {
            switch (value)
            {
                case "5":
                case "INE":
                    return Exchange_F.INE;
                case "65":
                case "SHFE":
                    return Exchange_F.SHFE;
                case "66":
                case "DCE":
                    return Exchange_F.DCE;
                case "67":
                case "CZCE":
                    return Exchange_F.CZCE;
                case "129":
                case "CFFEX":
                    return Exchange_F.CFFEX;
                // An unknown exchange returns the enum's zero value, which GetSymbol treats as not
                // CZCE.
                default:
                    return 0;
            }
        }

        #endregion

        #region 平台转证据接口

        /// <summary>
        /// 转换成买卖方向
        /// </summary>
        /// <param name="orderSide"></param>
        /// <returns></returns>
        public static string ToOrderSide(this OrderSide orderSide)
        {
            // Short becomes 2 and every other side, including Long, becomes 1.
            return orderSide == OrderSide.Short ? "2" : "1";
        }


        /// <summary>
        /// Maps Open to CloseYesterday onto 0 to 4, the same digits GetOffset reads back:
        /// CloseToday gives 3, and GetOffset of 3 gives CloseToday.
        /// </summary>
        public static int ToOffset(this Offset offset)
        {
            switch (offset)
            {
                case Offset.Open:
                    return 0;
                case Offset.Close:
                    return 1;
                case Offset.ForceClose:
                    return 2;
                case Offset.CloseToday:
                    return 3;
                case Offset.CloseYesterday:
                    return 4;
                // ForceOff, LocalForceClose and None all fall here and are sent as 0, the same
                // code as Open.
                default:
                    return 0;
            }

        }
        #endregion

        #region Decode

        public static string DecodeBase64(this string encodeText)
        {
            int len = 0;
           // len starts at 0 and is passed by reference; only that many bytes of the returned
           // buffer are read as UTF-8, so the result length depends on the count the decoder
           // leaves in len.
           byte[] buffer= Cryptography.GarvitiaBase64Decode(encodeText, ref len);
           return Encoding.UTF8.GetString(buffer, 0, len);
        }
        #endregion
    }
}
