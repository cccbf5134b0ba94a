/*
 * Fetches buy/sell marks and transaction details for a broker account and caches them per key and
 * per day in static dictionaries. GetBSMarks runs under an async lock, moves the start back 100
 * days, clamps it through AdjustStartDate, and walks the range in batches of 30 days. For each
 * batch it takes the IsMoNi path or the real-account path, and both store marks per day in
 * _dicCandleBSMarks. A later batch whose days are all cached is then served without a request. The
 * IsMoNi path also caches that range's transactions per day, which GetTransactionDetails reuses.
 */
using Flight.API;
using Flight.Base;
using Flight.Company;
using Weldalio.Interface;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
    public static class HistoryTransactionDataCenter
    {
        /// <summary>
        /// Marks keyed by fund key for real accounts or account ID for IsMoNi accounts, then by
        /// day. A day present with an empty list was fetched and had no marks; an absent day was
        /// never fetched.
        /// </summary>
        private static Dictionary<string, Dictionary<DateTime, List<BSMarkModel>>> _dicCandleBSMarks = new Dictionary<string, Dictionary<DateTime, List<BSMarkModel>>>();
        /// <summary>
        /// IsMoNi transactions by account ID and day, holding every symbol for that day; readers
        /// filter by symbol.
        /// </summary>
        private static Dictionary<string, Dictionary<DateTime, List<TransactionInfo>>> _dicTransactionInfos = new Dictionary<string, Dictionary<DateTime, List<TransactionInfo>>>();
        /// <summary>
        /// Real-account transactions keyed by "fundKey-symbol" and day, so each list already holds
        /// a single symbol.
        /// </summary>
        private static Dictionary<string, Dictionary<DateTime, List<TransactionInfo>>> _dicRealTransactions = new Dictionary<string, Dictionary<DateTime, List<TransactionInfo>>>();
        /// <summary>
        /// Serialises whole GetBSMarks calls, including their awaits, so the mark and transaction
        /// caches it fills are not updated by two of its calls at once.
        /// </summary>
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();

        // 每次请求的时间跨度，包括startDate和endDate
        private const int MAXREQUESTCOUNT = 30;

        public static async Task<List<BSMarkModel>> GetBSMarks(BrokerAccount account, DateTime startDate, DateTime endDate)
        {
            using (await _threadAsyncLock.LockAsync())
            {
                try
                {
                    // Time of day is dropped so the batch dates line up with the date-only day
                    // keys in the caches.
                    startDate = startDate.Date;
                    endDate = endDate.Date;
                    if (startDate == DateTime.MinValue || endDate == DateTime.MinValue)
                        return new List<BSMarkModel>();

                    startDate = startDate.AddDays(-100); // 为了红绿柱，向前取100天
                    startDate = await AdjustStartDate(account, startDate);
                    if (startDate > endDate)
                        return new List<BSMarkModel>();

                    int days = (endDate.Date - startDate.Date).Days + 1;
                    // days counts both startDate and endDate, so a single day still gives one
                    // request.
                    int requestCount = (int)Math.Ceiling((double)days / MAXREQUESTCOUNT);
                    List<BSMarkModel> markModelList = new List<BSMarkModel>();
                    // 根据每次请求天数,分批次请求
                    for (int i = 0; i < requestCount; ++i)
                    {
                        // Example with 45 days from day 0: requestCount is 2, batch 0 covers days
                        // 0 to 29, and batch 1 runs from day 30 to day 60, clipped to day 44. The
                        // final batch's end always passes endDate and is clipped.
                        DateTime reqStartDate = startDate.AddDays(i * MAXREQUESTCOUNT);
                        DateTime reqEndDate = startDate.AddDays((i + 1) * MAXREQUESTCOUNT);
                        if (i != requestCount - 1)
                            reqEndDate = reqEndDate.AddDays(-1);
                        if (reqEndDate.Date > endDate.Date)
                            reqEndDate = endDate;
                        // The account type is checked for each batch; a batch whose result is an
                        // error is skipped while the other batches are still added.
                        if (CompanyCollection.IsMoNi(account))
                        {
                            var result = await GetMoniBSMarks(account.AccountID, reqStartDate, reqEndDate);
                            if (!result.IsError)
                                markModelList.AddRange(result.Data);
                        }
                        else
                        {
                            Counter counter = CompanyCollection.GetCounter(account);

                            string fundKey = await AccountSdkHelper.GetCapitalFundKey(account, counter?.OutCompanyID, counter?.OutCounterID);
                            // A missing fund key abandons the whole call and returns an empty
                            // list, even if earlier batches had collected marks.
                            if (string.IsNullOrEmpty(fundKey))
                                return new List<BSMarkModel>();

                            ResultInfo<List<BSMarkModel>> result = await GetRealBSMarks(fundKey, reqStartDate, reqEndDate, account.AccountID, counter?.OutCompanyID, counter?.OutCounterID);
                            if (!result.IsError)
                                markModelList.AddRange(result.Data);
                        }
                    }
                    return markModelList;
                }
                catch (Exception ex)
                {
                    // Any exception is logged and turns into an empty list, so callers cannot tell
                    // a failure from no marks.
                    APMLogger.AddTradeExceptionAndLocal(ex, "HistoryTransactionDataCenter.GetBSMarks", $"HistoryTransactionDataCenter.GetBSMarks: {ex.ToString()}");
                    return new List<BSMarkModel>();
                }
            }
        }

        /// <summary>
        /// Serves one day's transactions for one symbol from the cache, or requests and caches
        /// them. The date is used as the cache key exactly as passed, so it matches only keys
        /// stored with the same value. On a request error, nothing is cached and an empty list is
        /// returned.
        /// </summary>
        public static async Task<List<TransactionInfo>> GetTransactionDetails(BrokerAccount account, string symbol, DateTime date)
        {
            List<TransactionInfo> transactionList = new List<TransactionInfo>();
            if (CompanyCollection.IsMoNi(account))
            {
                if (_dicTransactionInfos.TryGetValue(account.AccountID, out var transactionDic) && transactionDic.TryGetValue(date, out var transactions))
                {
                    // The IsMoNi cache holds the day's transactions for every symbol, so the
                    // symbol filter is applied on each read.
                    transactionList = transactions.FindAll(r => r.Symbol == symbol);
                }
                else
                {
                    var result = await BSMarkHelper.GetMoniHistoryTransactions(account.AccountID, date, date);
                    if (!result.IsError)
                    {
                        if (!_dicTransactionInfos.TryGetValue(account.AccountID, out var temp))
                        {
                            temp = new Dictionary<DateTime, List<TransactionInfo>>();
                            _dicTransactionInfos[account.AccountID] = temp;
                        }
                        // The full day's list is cached before filtering, so later calls for other
                        // symbols on this day need no request.
                        temp[date] = result.Data;
                        transactionList = result.Data.FindAll(r => r.Symbol == symbol);
                    }
                }
            }
            else
            {
                Counter counter = CompanyCollection.GetCounter(account);
                string fundKey = await AccountSdkHelper.GetCapitalFundKey(account, counter.OutCompanyID, counter.OutCounterID);
                if (string.IsNullOrEmpty(fundKey))
                    return transactionList;

                // Real transactions are requested per symbol, so the symbol is part of the cache
                // key.
                string key = fundKey + "-" + symbol;
                if (_dicRealTransactions.TryGetValue(key, out var transactionDic) && transactionDic.TryGetValue(date, out var transactions))
                {
                    transactionList = transactions;
                }
                else
                {
                    var result = await BSMarkHelper.GetRealTransactionDetails(fundKey, symbol, date, counter.CounterType, account.AccountID, counter.OutCompanyID, counter.OutCounterID);
                    if (!result.IsError)
                    {
                        if (!_dicRealTransactions.TryGetValue(key, out var temp))
                        {
                            temp = new Dictionary<DateTime, List<TransactionInfo>>();
                            _dicRealTransactions[key] = temp;
                        }
                        temp[date] = result.Data;
                        transactionList = result.Data;
                    }
                }
            }
            return transactionList;
        }

        /// <summary>
        /// Paper accounts are capped at one year before server time. Real accounts first move the
        /// start up to the first upload date, then apply the same cap. The cap applies only when the
        /// start is earlier than one year before server time.
        /// </summary>
        private static async Task<DateTime> AdjustStartDate(BrokerAccount account, DateTime startDate)
        {
            if (CompanyCollection.IsMoNi(account))
            {
                if (startDate.Date < DateTimeService.ServerTime.Date.AddYears(-1))
                    startDate = DateTimeService.ServerTime.Date.AddYears(-1);
            }
            else
            {
                // 实盘以首次上传日期为准
                Counter counter = CompanyCollection.GetCounter(account);
                var firstUploadDate = await AccountSdkHelper.GetFirstUploadDate(account.AccountID, counter?.OutCompanyID, counter?.OutCounterID);
                // A first upload date later than the widened start pulls the start forward to that
                // date; the one-year cap below can only move it further forward.
                if (firstUploadDate.Date > startDate.Date)
                    startDate = firstUploadDate.Date;

                if (startDate.Date < DateTimeService.ServerTime.Date.AddYears(-1))
                    startDate = DateTimeService.ServerTime.Date.AddYears(-1);
            }
            return startDate;
        }

        /// <summary>
        /// A cache hit returns code 0 with "ok" and makes no request. A successful request marks
        /// every day in the range as cached, days without marks included, so those days are not
        /// requested again.
        /// </summary>
        private static async Task<ResultInfo<List<BSMarkModel>>> GetRealBSMarks(string fundKey, DateTime startDate, DateTime endDate, string account, string qsid, string wtid)
        {
            // 先从cache读
            if (TryGetBSMarksCache(fundKey, startDate, endDate, out var markModelList))
                return new ResultInfo<List<BSMarkModel>>(0, "ok", markModelList);

            var result = await BSMarkHelper.RequestBSMarks(fundKey, startDate, endDate, account, qsid, wtid);

            if (!result.IsError)
                UpdateBSMarksCache(fundKey, startDate, endDate, result.Data);
            return result;
        }

        /// <summary>
        /// A failed request is reported as code -1 and caches nothing. On success, both the
        /// transactions and the marks converted from them are cached for each day of the range.
        /// </summary>
        private static async Task<ResultInfo<List<BSMarkModel>>> GetMoniBSMarks(string accountID, DateTime startDate, DateTime endDate)
        {
            if (TryGetBSMarksCache(accountID, startDate, endDate, out var markModelList))
                return new ResultInfo<List<BSMarkModel>>(0, "ok", markModelList);

            var result = await BSMarkHelper.GetMoniHistoryTransactions(accountID, startDate, endDate);
            if (result.IsError)
                return new ResultInfo<List<BSMarkModel>>(-1, "request transactions error", null);

            UpdateMoniTransactionsCache(accountID, startDate, endDate, result.Data);

            markModelList = BSMarkHelper.ConvertTransactionsToCandleMarks(result.Data);
            UpdateBSMarksCache(accountID, startDate, endDate, markModelList);

            return new ResultInfo<List<BSMarkModel>>(0, "ok", markModelList);
        }

        /// <summary>
        /// All-or-nothing check: if any day in the range is missing from the cache, it returns
        /// false and discards the partial list. A day stored as null counts as cached with no
        /// marks. Day keys are looked up by exact DateTime value.
        /// </summary>
        private static bool TryGetBSMarksCache(string fundKey, DateTime startDate, DateTime endDate, out List<BSMarkModel> markModelList)
        {
            markModelList = new List<BSMarkModel>();
            if (_dicCandleBSMarks.TryGetValue(fundKey, out var keyFundMarks))
            {
                for (DateTime tradeDate = startDate; tradeDate.Date <= endDate.Date; tradeDate = tradeDate.AddDays(1))
                {
                    if (keyFundMarks.ContainsKey(tradeDate))
                    {
                        if (keyFundMarks[tradeDate] != null)
                            markModelList.AddRange(keyFundMarks[tradeDate]);
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private static void UpdateBSMarksCache(string fundKey, DateTime startDate, DateTime endDate, List<BSMarkModel> markModelList)
        {
            DateTime dt = startDate;
            if (!_dicCandleBSMarks.TryGetValue(fundKey, out var keyFundMarks))
            {
                keyFundMarks = new Dictionary<DateTime, List<BSMarkModel>>();
                _dicCandleBSMarks[fundKey] = keyFundMarks;
            }
            // Each day in the range is overwritten with the marks whose ExactTime equals that
            // day's value exactly. Days with no match get an empty list, so they count as fetched.
            for (; dt.Date <= endDate.Date;)
            {
                // The day is copied into a local before dt advances, so the FindAll predicate
                // compares against this iteration's day.
                var tradeDate = dt;
                dt = dt.AddDays(1);
                keyFundMarks[tradeDate] = markModelList.FindAll(r => r.ExactTime == tradeDate);
            }
        }

        /// <summary>
        /// Splits a fetched IsMoNi transaction list into per-day entries by exact ExecutionTime
        /// match. Existing days are overwritten, and days with no match get an empty list.
        /// </summary>
        private static void UpdateMoniTransactionsCache(string accountID, DateTime startDate, DateTime endDate, List<TransactionInfo> transactionList)
        {
            DateTime dt = startDate;
            if (!_dicTransactionInfos.TryGetValue(accountID, out var accountTranDic))
            {
                accountTranDic = new Dictionary<DateTime, List<TransactionInfo>>();
                _dicTransactionInfos[accountID] = accountTranDic;
            }
            for (; dt.Date <= endDate.Date;)
            {
                var tradeDate = dt;
                dt = dt.AddDays(1);
                accountTranDic[tradeDate] = transactionList.FindAll(r => r.ExecutionTime == tradeDate);
            }
        }
    }
}
