/*
 * Caches intraday trade-history rows per security and per day in DataTables, filling them from
 * one-off history fetches and from live pushes, and answers callers through handlers run on the
 * WPF dispatcher. RequestDetailTrade registers a handler, then either answers it from a cached
 * table or starts one fetch per security-and-date key; the fetch first loads pre-close, open and
 * extra figures, then fills the table and hands its rows to the handlers waiting on that key.
 * SubScribeDetailTrade starts two push streams per security, and their data is merged into the
 * live-day table (date key empty) and forwarded to subscribers. GetData reads one cached row and
 * derives ratios from it and the extra figures. Dispatcher tasks, push callbacks and callers share
 * the dictionaries below, taking the lock object _sync around their updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Data;
using System.Threading.Tasks;
using System.Windows;

using Weldalio.EventAggragetor;
using Google.Protobuf;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using System.Linq.Expressions;

using Weldalio.Core.Extension;

using System.Xml.Linq;
using Weldalio.Core.Interfaces;


 
using Weldalio.Core.Auth.V1;
 

namespace Weldalio.Sdk.Cache
{
    /// <summary>
    /// Holds all cache state in instance fields, so callers that use the shared instance share one
    /// cache, while each object built with the public constructor has its own.
    /// </summary>
    public class SuperTradeCache
    {




        public SuperTradeCache()
        {
  
        }
        /// <summary>
        /// Created lazily by the instance getter and never replaced afterwards.
        /// </summary>
        private static SuperTradeCache _instance;
        private static readonly object _instanceSync = new object();

        public static SuperTradeCache instance
        {

            get
            {
                // The null check and the assignment sit inside the lock, so two threads calling
                // the getter at once both get the same object.
                lock (_instanceSync)
                {
                    if (_instance == null)
                        _instance = new SuperTradeCache();
                }

                return _instance;



            }
        }



        /// <summary>
        /// Resets the cache: detaches this object's handlers from every push job, stops the jobs,
        /// then empties the listed dictionaries and lists under _sync.
        /// </summary>
        public void Clear()
        {

           lock(_sync)
            {

                requestors.Clear();

                // The handler is removed before Stop so a push that arrives while stopping no
                // longer reaches HandlePushData.
                foreach (var d in subscribetors)
                {
                    d.Value.Pushed -= DoSubScribeHistoryTrade;
                    d.Value.Stop();
                }

              

                subscribetors.Clear();

                foreach (var d in extra_subscribetors)
                {
                    d.Value.Pushed -= DoSubScribeWidthExtra;
                    d.Value.Stop();
                }

                // Opens is not in this list, so open prices stay cached across a Clear.
                PreCloses.Clear();
                extra_datas.Clear();
                extra_subscribetors.Clear();


                caches.Clear();

                RequestChangedInfos.Clear();
                SubScribeChangedInfos.Clear();
                DataColumnIndexs.Clear();



            }


        }

        /// <summary>
        /// Writes one fetched trade history into the table for security and date, then answers
        /// every request waiting on that pair through DistributeRequest. Runs with _sync held for
        /// the whole update, including the distribution, so readers never see a half-filled table.
        /// </summary>
        void handleThreadReplyData(Security security, string date,string key, TradeHistoryReplyData reply_data)
        {
            lock (_sync)
            {
                try
                {

                    // An empty or missing reply still answers the waiting requests, with a table
                    // that has no rows, and leaves any cached table as it was.
                    if (reply_data == null || reply_data.data == null || reply_data.data.Count == 0)
                    {
                        DistributeRequest(new DataTable(), security, date);
                        return;
                    }


                    Dictionary<string, DataTable> tables;
                    // caches is keyed first by security and then by the date string; an empty date
                    // string stands for the live day that pushes update.
                    if (!caches.TryGetValue(security, out tables))
                    {

                        tables = new Dictionary<string, DataTable>();
                        caches[security] = tables;

                    }

                    DataTable table;
                    if (!tables.TryGetValue(date, out table))
                    {
                        table = CreateNewTable();
                        tables[date] = table;


                    }

                    // Refetching the same key replaces the table contents instead of appending to
                    // them; the table object itself is kept, so earlier references see the new
                    // rows.
                    table.Rows.Clear();

                    // Running extremes across the rows of this reply in arrival order, so each
                    // row's high and low cover that row and the ones before it. Example: latest
                    // values 10, 12, 11 give highs 10, 12, 12 and lows 10, 10, 10.
                    double min = double.MaxValue;
                    double max = double.MinValue;


                    // Holds the first real trading day seen in the reply; for a live-day fetch it
                    // is used as a second key for the same table.
                    string firstFountDate = string.Empty;
                    foreach (var item in reply_data.data)
                    {
                        // Items stamped before 1970 are skipped entirely and never become rows.
                        if (item.date_time.Year >= 1970)
                        {



                            if (string.IsNullOrEmpty(firstFountDate))
                            {
                                string realDate = item.date_time.ToString("yyyyMMdd");
                                if (realDate != "19700101")
                                {
                                    firstFountDate = realDate;
                                    if (string.IsNullOrEmpty(date))
                                    {
                                        // Only for a live-day fetch (empty date): the same table
                                        // is also filed under its actual yyyyMMdd date, so GetData
                                        // with a concrete date finds it.
                                        tables[firstFountDate] = table;
                                    }

                                }
                            }

                            // The time column is the table's primary key, so Rows.Find looks the
                            // row up by exact timestamp and an item with a repeated timestamp
                            // updates the existing row.
                            var row = table.Rows.Find(item.date_time);
                            if (row == null)
                            {
                                row = table.Rows.Add(new object[] { item.date_time });

                            }

                            // BeginEdit/EndEdit groups the per-field writes into one row change.
                            row.BeginEdit();


                            foreach (var p in item.values)
                            {
                                int key_id = (int)p.Key.FieldID;



                                // Fields with no column in the current table layout are dropped
                                // silently.
                                if (DataColumnIndexs.ContainsKey(key_id))
                                {
                                    int col_index = DataColumnIndexs[key_id];

                                    // The date_time field lands in the key column; it is rewritten
                                    // from the item's own timestamp rather than from the field
                                    // value.
                                    if (key_id == (int)QuoteFields.date_time.FieldID)
                                    {
                                        row[col_index] = item.date_time;

                                    }
                                    else
                                    {

                                        row[col_index] = p.Value;
                                    }



                                    // The latest price drives three derived cells on the same row:
                                    // high, low and average price.
                                    if (p.Key.Equals(QuoteFields.latest))
                                    {
                                        FieldValue newMin = FieldValue.bad_value;
                                        FieldValue newMax = FieldValue.bad_value;
                                        FieldValue averagePrice = FieldValue.bad_value;
                                        if (!p.Value.IsBad)
                                        {

                                            FieldValue tVolumnFV = FieldValue.bad_value;
                                            item.values.TryGetValue(QuoteFields.transaction_volume, out tVolumnFV);
                                            FieldValue tAmountFV = FieldValue.bad_value;
                                            item.values.TryGetValue(QuoteFields.transaction_amount, out tAmountFV);
                                            // The average is amount divided by volume. Example:
                                            // amount 1000 and volume 100 give 10. With volume 0,
                                            // negative or NaN the average stays bad, and the high
                                            // and low stay bad too.
                                            if (!tVolumnFV.IsBad && !tAmountFV.IsBad)
                                            {
                                                double tVolumn = 0;
                                                tVolumnFV.TryValueAsDouble(out tVolumn);
                                                double tAmount = 0;
                                                tAmountFV.TryValueAsDouble(out tAmount);

                                                if (!double.IsNaN(tVolumn) && tVolumn > 0)
                                                {
                                                    averagePrice = new FieldValue(FieldDataType.Double, tAmount / tVolumn);
                                                    double latestPrice = 0;
                                                    if (p.Value.TryValueAsDouble(out latestPrice) && !double.IsNaN(latestPrice))
                                                    {
                                                        // min and max change only when volume is positive
                                                        // and latest reads as a number, so rows without
                                                        // volume do not move the running extremes.
                                                        max = Math.Max(latestPrice, max);
                                                        min = Math.Min(latestPrice, min);
                                                        newMin = new FieldValue(FieldDataType.Double, min);
                                                        newMax = new FieldValue(FieldDataType.Double, max);
                                                    }
                                                   
                                                }
                                            }
                                            else if (item.values.ContainsKey(QuoteFields.latest))
                                            {

                                                // Without both volume and amount, the latest price
                                                // itself is used as the average.
                                                averagePrice = item.values[QuoteFields.latest];
                                            }






                                        }

                                        // These writes expect high, low and average_price to have
                                        // columns; without them the indexer throws and the catch
                                        // below answers with an empty table.
                                        row[DataColumnIndexs[(int)QuoteFields.high.FieldID]] = newMax;
                                        row[DataColumnIndexs[(int)QuoteFields.low.FieldID]] = newMin;
                                        row[DataColumnIndexs[(int)QuoteFields.average_price.FieldID]] = averagePrice;

                                    }


                                }
                            }


                            row.EndEdit();
                        }



                    }

                    // Key format matches RequestDetailTrade: the security's string form followed
                    // by the date string.
                    requestors.Remove(security + date);
                    DistributeRequest(table, security, date);

                }
                catch (Exception  )
                {
                    // Any failure while filling still answers the waiting requests, with an empty
                    // table, so their handlers are not left without a reply.
                    DistributeRequest(new DataTable(), security, date);
                }
            }



        }


        void HandleReplyData(string key, ReplyData data)
        {
             

        }


        /// <summary>
        /// Applies one push batch to the cached live-day table of the pushed security, then
        /// forwards the batch to subscribers of that security. Only a live-day table already built
        /// by an earlier fetch is updated; without one the push is dropped and no subscriber is
        /// told.
        /// </summary>
        private void HandlePushData(Security code, TradeHistoryReplyData reply_data)
        {
            lock (_sync)
            {
                try
                {


                    Dictionary<string, DataTable> tables;
                    if (!caches.TryGetValue(code, out tables))
                    {

                        return;


                    }

                    DataTable table;
                    // Only the empty-date key is updated, which is the table created by a live-day
                    // RequestDetailTrade.
                    if (!tables.TryGetValue(string.Empty, out table))
                    {

                        return;
                    }







                    DataRow lastRow = null;
                    if (table.Rows.Count > 0)
                    {

                        // Rows[Count - 1] is the last row added, and column 0 holds its timestamp;
                        // it stays the same for the whole batch.
                        lastRow = table.Rows[table.Rows.Count - 1];
                    }


                    foreach (var item in reply_data.data)
                    {
                        if (item.date_time.Year >= 1970)
                        {




                            if (lastRow != null)
                            {
                                var lastTime = (DateTime)lastRow[0];

                                // Items older than the last stored row are skipped; an item with
                                // the same timestamp passes and overwrites that row.
                                if (item.date_time < lastTime)
                                {
                                    continue;
                                }

                            }

                            // Extra figures from the realtime push stream fill gaps in each item
                            // before it is stored. The item dictionaries belong to reply_data, so
                            // subscribers later receive the filled values as well.
                            if (extra_datas.ContainsKey(code))
                            {
                                foreach (var p in extra_datas[code])
                                {
                                    var key = p.Key;
                                    // Extra values under bid_price_1 and ask_price_1 are stored
                                    // under buy_in and buy_out, the keys the table uses for those
                                    // prices.
                                    if (key.Equals(QuoteFields.bid_price_1))
                                    {
                                        key = QuoteFields.buy_in;

                                    }
                                    if (key.Equals(QuoteFields.ask_price_1))
                                    {
                                        key = QuoteFields.buy_out;
                                    }
                                    // An extra value is copied in when the item lacks the field,
                                    // holds a bad value, or holds a number that IsPushNoUpdate
                                    // flags; a usable pushed value wins.
                                    if (!item.values.ContainsKey(key))
                                    {
                                        item.values[key] = p.Value;
                                    }
                                    else
                                    {
                                        var fd = item.values[key];

                                        if (fd.IsBad)
                                        {
                                            item.values[key] = p.Value;

                                        }
                                        else
                                        {
                                            double value;
                                            fd.TryValueAsDouble(out value);
                                            if (value.IsPushNoUpdate())
                                            {

                                                item.values[key] = p.Value;
                                            }


                                        }

                                    }
                                }


                                // The average price is recomputed only when extra data exists for
                                // this security and both volume and amount are present.
                                if (item.values.ContainsKey(QuoteFields.transaction_volume) && item.values.ContainsKey(QuoteFields.transaction_amount))
                                {
                                    FieldValue averagePrice = FieldValue.bad_value;
                                    FieldValue tVolumnFV = item.values[QuoteFields.transaction_volume];
                                    FieldValue tAmountFV = item.values[QuoteFields.transaction_amount];
                                    if (!tVolumnFV.IsBad && !tAmountFV.IsBad)
                                    {
                                        double tVolumn = 0;
                                        tVolumnFV.TryValueAsDouble(out tVolumn);
                                        double tAmount = 0;
                                        tAmountFV.TryValueAsDouble(out tAmount);
                                        if (!double.IsNaN(tVolumn) && tVolumn > 0)
                                        {


                                            // Same rule as the fetch path: amount over volume when
                                            // volume is positive, for example 5000 / 250 = 20,
                                            // otherwise the latest price.
                                            averagePrice = new FieldValue(FieldDataType.Double, tAmount / tVolumn);


                                        }
                                        else if (item.values.ContainsKey(QuoteFields.latest))
                                        {

                                            averagePrice = item.values[QuoteFields.latest];
                                        }



                                    }
                                    else if (item.values.ContainsKey(QuoteFields.latest))
                                    {

                                        averagePrice = item.values[QuoteFields.latest];
                                    }
                                    // Stored even when it stays bad, so a stale average in the
                                    // item is replaced.
                                    item.values[QuoteFields.average_price] = averagePrice;
                                }

                            }




                            // Upsert by timestamp, as in handleThreadReplyData.
                            var row = table.Rows.Find(item.date_time);
                            if (row == null)
                            {
                                row = table.Rows.Add(new object[] { item.date_time });


                            }


                            row.BeginEdit();


                            foreach (var p in item.values)
                            {
                                int key = (int)p.Key.FieldID;

                                // full_code and date_time are not copied into cells; the timestamp
                                // already lives in the key column.
                                if (key == (int)QuoteFields.full_code.FieldID || key == (int)QuoteFields.date_time.FieldID)
                                    continue;
                                if (DataColumnIndexs.ContainsKey(key))
                                {
                                    int col_index = DataColumnIndexs[key];



                                    row[col_index] = p.Value;

                                }
                            }
                            row.EndEdit();
                        }


                    }
                }
                catch (Exception )
                {


                    // Returning here skips DistributeSubscribe, so a batch that fails part way is
                    // stored only up to the failing item and not forwarded.
                    return;

                }



            }
            // Called after the lock is released, so handlers run on the UI thread while no thread
            // holds _sync for this push.
            DistributeSubscribe(code, reply_data);
        }


        /// <summary>
        /// Calls each subscriber of code with the pushed batch on the UI thread, waiting for each
        /// handler to finish.
        /// </summary>
        void DistributeSubscribe(Security code, TradeHistoryReplyData data)
        {
            List<SubInfo> infos;
            lock (_sync)
            {
                // The matching subscribers are copied under the lock so that subscribing or
                // cancelling during the calls cannot change the collection being iterated.
                infos = SubScribeChangedInfos.Where(item => item.Value.code.Equals(code)).Select(sub => sub.Value).ToList();


            }

            foreach (var info in infos)
            {

                if (info.code.Equals(code))
                {
                    if (info.changed != null)
                    {
                        // Invoke is synchronous: the push thread blocks until the handler returns
                        // on the UI thread.
                        Application.Current.Dispatcher.Invoke(info.changed, code, data);
                    }
                }



            }


        }

        /// <summary>
        /// Answers every pending request whose security and date match, each with its own field
        /// list, and then forgets those requests. The callers in this class hold _sync while
        /// calling it.
        /// </summary>
        void DistributeRequest(DataTable table, Security code, string Date)
        {
            List<int> needToRemove = new List<int>();

            foreach (var p in RequestChangedInfos)
            {

                // Date must match exactly, so a live-day request (empty date) is answered only by
                // a live-day fetch, not by one stored under a concrete date.
                if (p.Value.code.Equals(code) && p.Value.Date.Equals(Date))//可能需要通知数据了。
                {

                    List<QuoteField> fields = p.Value.fields;

                    List<TradeHistroyDataItem> new_data = new List<TradeHistroyDataItem>();
                    var reply = new TradeHistoryReplyData(new_data);

                    foreach (DataRow row in table.Rows)
                    {
                        // Column 0 is the timestamp key column.
                        DateTime time = (DateTime)row[0];

                        Dictionary<Field, FieldValue> item = new Dictionary<Field, FieldValue>();

                        foreach (QuoteField id in fields)
                        {

                            // Requested fields with no column are left out of the item instead of
                            // being marked bad.
                            if (DataColumnIndexs.ContainsKey((int)id.FieldID))
                            {
                                int column_index = DataColumnIndexs[(int)id.FieldID];


                                object vv = row[column_index];
                                // Cells never written hold DBNull, which is not a FieldValue, so
                                // they come back as bad values.
                                item[id] = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;
                            }








                        }

                        new_data.Add(new TradeHistroyDataItem() { date_time = time, values = item });



                    }

                    if (p.Value.changed != null)
                    {
                        // BeginInvoke queues the handler instead of running it inline, so handlers
                        // do not run while _sync is held.
                        Application.Current.Dispatcher.BeginInvoke(p.Value.changed, code, Date, reply);
                    }

                    // Each request is answered once: after a reply it is dropped and will not
                    // receive later fetches for the same key.
                    needToRemove.Add(p.Key);

                }


            }

            // Removal waits until after the loop because changing a Dictionary while enumerating
            // it throws.
            foreach (int r in needToRemove)
            {
                RequestChangedInfos.Remove(r);
            }


        }

        /// <summary>
        /// Builds an empty table for one security and date and records, in the shared
        /// DataColumnIndexs, which column holds each field. The map is overwritten on every call,
        /// so it always describes the most recently built layout.
        /// </summary>
        public DataTable CreateNewTable()
        {
            DataTable table = new DataTable();

            int index = 0;

            DataColumn column_datetime = new DataColumn(PrimaryKeyString, typeof(DateTime));



            table.Columns.Add(column_datetime);
            // Making the time column the primary key is what lets Rows.Find look rows up by
            // DateTime.
            table.PrimaryKey = new DataColumn[] { column_datetime };
            // Example: with fields whose ids are 5 and 7, date_time maps to 0, 5 to 1 and 7 to 2,
            // and the extra fields continue from 3.
            DataColumnIndexs[(int)QuoteFields.date_time.FieldID] = index++;

            // The column set depends on the current login's Level2 permission, so tables built
            // under different permissions can have different widths.
            var bHasLevel2Permission = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            var fields = TrendDetailsRequestIds.DefaultFields;
            var extraFields = TrendDetailsRequestIds.ExtraDefaultFields;
            if (bHasLevel2Permission)
            {
                fields = TrendDetailsRequestIds.Level2DefaultFields;
            }




            foreach (QuoteField item in fields)
            {
                int fieldId = (int)item.FieldID;





                // A field whose id is 1 gets neither a column nor an index entry.
                if (fieldId == 1)
                {
                    continue;
                }

                // Columns are named by the field id's decimal text and typed FieldValue; GetData
                // and DistributeRequest read them by index, not by name.
                DataColumnIndexs[fieldId] = index++;
                DataColumn column = new DataColumn(fieldId.ToString(), typeof(FieldValue));

                table.Columns.Add(column);
            }

            // Extra fields are appended after the main set whatever the permission level.
            foreach (Field item in extraFields)
            {
                int fieldId = (int)item.FieldID;




                if (fieldId == 1)
                {
                    continue;
                }

                DataColumnIndexs[fieldId] = index++;
                DataColumn column = new DataColumn(fieldId.ToString(), typeof(FieldValue));

                table.Columns.Add(column);
            }



            return table;








        }

        /**
   
    request

   
    **/
        public int RequestDetailTrade(Security code, List<QuoteField> fields, string Date, OnDataRelyChanged handler)
        {

            // Registers handler under a new id and makes sure the security and date will be
            // answered: from the cache when possible, by joining a fetch already running, or by
            // starting a new one. The id is what CancelRequest takes.
            bool needToRequest = false;
            int id = 0;

            // The in-flight key is the security's string form followed by the date; the empty date
            // means the live day.
            string key = code + Date;




            lock (_sync)
            {

                // The counter is shared with SubScribeDetailTrade, so request and subscription ids
                // never repeat between the two.
                request_id++;
                id = request_id;

                RequestChangedInfos[request_id] = new RequstInfo(request_id, code, fields, Date, handler);




                // A fetch for this key is already running; the handler registered above is
                // answered when that fetch calls DistributeRequest.
                if (requestors.IndexOf(key) >= 0)
                    return request_id;
                Dictionary<string, DataTable> tables;
                DataTable table;
                if (caches.TryGetValue(code, out tables) && tables.TryGetValue(Date, out table))
                {

                    // A cached live-day table is trusted only while a push subscription keeps it
                    // current; otherwise it is fetched again.
                    if (string.IsNullOrEmpty(Date) && subscribetors.ContainsKey(code))
                    {

                        DistributeRequest(table, code, string.Empty);
                        return request_id;
                    }
                    else if (!string.IsNullOrEmpty(Date))
                    {

                        // A table for a concrete date is answered from the cache without
                        // refetching.
                        DistributeRequest(table, code, Date);
                        return request_id;
                    }

                }
                // The key is claimed under the same lock as the in-flight check, so only one
                // caller fetches it.
                requestors.Add(key);
                // The fetch itself starts after the lock is released.
                needToRequest = true;

            }

            if (needToRequest)
            {

                // Returns right away; the fetch finishes later on the dispatcher.
                DoRequestDetailTradeWhenNeedRequest(code, Date, key, id);
            }


            return id;
        }

        /// <summary>
        /// Runs the fetch on the UI dispatcher as an async callback: extra data first, then the
        /// trade history, then the table update. Every exit path removes the in-flight key so later
        /// requests can start a new fetch.
        /// </summary>
        void DoRequestDetailTradeWhenNeedRequest(Security code, string Date, string Key, int request_id)
        {


            // The async lambda is wrapped in an Action, so the dispatcher does not await it; the
            // try/catch inside is what keeps failures from escaping.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {



                // Uses the same field set as CreateNewTable so the reply fills the table's
                // columns.
                var bHasLevel2Permission = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
                var ids = TrendDetailsRequestIds.DefaultFields;
                if (bHasLevel2Permission)
                {
                    ids = TrendDetailsRequestIds.Level2DefaultFields;
                }



                if (!string.IsNullOrEmpty(Date))
                {
                    // The history end point is the day after Date plus 33300 seconds; for a date D
                    // this is 09:15:00 on day D + 1. Up to 10000 records are asked for.
                    var d = DateTime.ParseExact(Date, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    d = d.AddDays(1);
                    d = d.AddSeconds(33300);

                    // Awaited first so pre-close, open and extra figures are in place before the
                    // table is filled and handlers run.
                    await request_extra_data(code, Date);
                    var rsp = await NewProtocol.DataCenter.RequestTradeHistoryV2(code, d, 10000, ids, Date);
                    var reply_data = await GetTradeHistoryReplyDataAsync(rsp);
             

                    // After each await the continuation resumes on the dispatcher, since the
                    // lambda was started there.
                    handleThreadReplyData(code, Date,Key, reply_data);




                }
                else
                {

                    await request_extra_data(code, Date);
                    // For the live day the request passes 0 instead of a computed time.
                    var rsp = await NewProtocol.DataCenter.RequestTradeHistoryV2(code, 0, 10000, ids, Date);
                    var reply_data = await GetTradeHistoryReplyDataAsync(rsp);

                    handleThreadReplyData(code, Date, Key, reply_data);


                }
                // Also removed in handleThreadReplyData on success; this second removal covers its
                // failure path, which does not remove the key.
                lock (_sync)
                {
                    requestors.Remove(Key);
                }










                }
                catch (Exception)
                {
                    // A failure anywhere in the fetch answers the waiting requests with an empty
                    // table.
                    handleThreadReplyData(code, Date, Key, null);
                    lock (_sync)
                    {
                        requestors.Remove(Key);
                    }
                }
            }));





        }


        /// <summary>
        /// Parses the response on a thread-pool thread so decoding a large reply does not block the
        /// UI thread.
        /// </summary>
        Task<TradeHistoryReplyData> GetTradeHistoryReplyDataAsync(DataResponseV2 rsp)
        {

            return Task.Run( ()=> new TradeHistoryReplyData(rsp));


        }



        /// <summary>
        /// Returns the cached previous close of security for the day of Date, or NaN when neither
        /// the security nor the day is cached. It reads without taking _sync.
        /// </summary>
        public double GetPreCloseData(Security security, DateTime Date)
        {

            double latestPreClose = double.NaN;
            Dictionary<string, double> Closes;
            if (PreCloses.TryGetValue(security, out Closes))
            {
                // Keys are the day formatted as yyyyMMdd.
                if (!Closes.TryGetValue(Date.ToString("yyyyMMdd"), out latestPreClose))
                {
                    latestPreClose = double.NaN;
                }
            }


            return latestPreClose;



        }


        /// <summary>
        /// Loads, at most once per security and date, the daily-candle figures (previous close,
        /// open, JLR) and the realtime extra fields that GetData and HandlePushData use. Failures
        /// are swallowed so the history fetch that awaits this still runs.
        /// </summary>
        async Task  request_extra_data(Security security, string Date)
        {

            try
            {



                // Candles are skipped when a previous close is already stored for this date.
                bool isHasStorageAlready = false;
                if (PreCloses.ContainsKey(security)
                    && PreCloses[security].ContainsKey(Date))
                {
                    isHasStorageAlready = true;
                }

                bool Ishasstanding = false;

                // Realtime extra fields are fetched only when no extra data exists for the
                // security, which is also the case after HandleExtraPushData has created its
                // dictionary.
                if (extra_datas.ContainsKey(security))
                {
                    Ishasstanding = true;
                }


                if (!isHasStorageAlready)
                {

                    var day = Date;
                    if (string.IsNullOrEmpty(Date))
                    {
                        // An empty date is sent as "0" to the candle request.
                        day = "0";
                    }

                    // Four daily candles of date, previous close and open feed PreCloses and
                    // Opens.
                    var replied_data = new CandleReplyDataV2(
                        await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 4, day, new List<QuoteField>() { QuoteFields.date_time, QuoteFields.prev_close,QuoteFields.open }, new RightArgs() { Status = default(RightStatus) }),
                         Periods.day);

                    HandleCandlePrecloseReplyData(security, replied_data);
                    // A single daily candle carries JLR; its timestamp also sets PRETYPE in
                    // HandleCandleExtraDataReplyData.
                    var replied_data2 = new CandleReplyDataV2(
                        await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 1, day, new List<QuoteField>() { QuoteFields.JLR }, new RightArgs() { Status = default(RightStatus) }),
                         Periods.day);

                    HandleCandleExtraDataReplyData(security, replied_data2);

                }

                if (!Ishasstanding)
                {

                    // outstanding_shares feeds turnover rate and ZGB feeds the price-to-earnings
                    // ratio in GetData.
                    var resps = await NewProtocol.DataCenter.RequestRealtimeV2(security, new QuoteField[] {
                        QuoteFields.outstanding_shares, QuoteFields.dynamic_earnings_per_share, QuoteFields.ZGB
                    } );

                    RealtimeReplyData realtimeReplyData = new RealtimeReplyData(resps );
                    // Reset is called only after RealtimeReplyData has read the response.
                    resps.Reset();

                    lock (_sync)
                    {
                    // Realtime values are merged into any dictionary already present, overwriting
                    // fields of the same key.
                    if (!extra_datas.TryGetValue(security, out var dic))
                    {
                        dic = new Dictionary<Field, FieldValue>();
                        extra_datas[security] = dic;
                        
                    }
                    // full_code is stored as its text form; other values are wrapped as they come.
                    foreach (KeyValuePair<Field, object> item in realtimeReplyData.data[security])
                    {
                        if (item.Key.Equals(QuoteFields.full_code))
                        {
                            dic[item.Key] = new FieldValue(item.Value.ToString());

                        }
                        else
                        {
                            dic[item.Key] = new FieldValue(item.Value);
                        }
                    }
                    }



                }









            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Copies the fields of the last candle in the reply into the security's extra data,
        /// turning its timestamp into a PRETYPE value.
        /// </summary>
        void HandleCandleExtraDataReplyData(Security code, CandleReplyDataV2 replied_data)
        {

            lock (_sync)
            {
                // An empty reply returns before a dictionary is created for the security.
                if (replied_data.data.Count <= 0)
                {
                    return;

                }

                if (!extra_datas.TryGetValue(code, out var dic))
                {
                    dic = new Dictionary<Field, FieldValue>();
                    extra_datas[code] = dic;
                }

                // Starts at Count - 1, so only the last candle is read.
                for (int i = replied_data.data.Count - 1; i < replied_data.data.Count; i++)
                {
                    foreach (KeyValuePair<Field, FieldValue> item in replied_data.data[i])
                    {
                        if (item.Key.Equals(QuoteFields.date_time))
                        {
                            // Only the last four decimal digits of the timestamp count: a value
                            // ending in 0331 gives 331 and PRETYPE 1, 0630 gives 2, 0930 gives 3
                            // and 1231 gives 4. Any other ending leaves PRETYPE as it was.
                            int hhmm = item.Value.ValueAsInt32() % 10000;
                            if (hhmm == 331)
                            {

                                dic[QuoteFields.PRETYPE] = new FieldValue(default(FieldDataType), 1);


                            }
                            else if (hhmm == 630)
                            {

                                dic[QuoteFields.PRETYPE] = new FieldValue(default(FieldDataType), 2);
                            }
                            else if (hhmm == 930)
                            {

                                dic[QuoteFields.PRETYPE] = new FieldValue(default(FieldDataType), 3);
                            }
                            else if (hhmm == 1231)
                            {

                                dic[QuoteFields.PRETYPE] = new FieldValue(default(FieldDataType), 4);
                            }
                        }
                        else
                        {


                            dic[item.Key] = item.Value;



                        }
                    }
                }

            }
        }

        /// <summary>
        /// Stores, for each candle in the reply, the previous close and the open under the candle's
        /// date string.
        /// </summary>
        void HandleCandlePrecloseReplyData(Security code, CandleReplyDataV2 replied_data)
        {





            lock (_sync)
            {
                try
                {

                    // Both dictionaries are created before the loop, so an empty reply still
                    // leaves empty entries for the security.
                    if (!PreCloses.TryGetValue(code, out var dic))
                    {
                        dic = new Dictionary<string, double>();
                        PreCloses[code] = dic;
                    }


                    if (!Opens.TryGetValue(code, out var dic2))
                    {
                        dic2 = new Dictionary<string, FieldValue>();
                        Opens[code] = dic2;
                    }
                    for (int i = 0; i < replied_data.data.Count; i++)
                    {

                        Dictionary<Field, FieldValue> item = replied_data.data[i];

                        // Each candle must hold date_time, prev_close and open; a missing one
                        // throws, and the catch keeps the candles stored before it.
                        string Date = item[QuoteFields.date_time].ValueAsString();
                        var PreClose = item[QuoteFields.prev_close].ValueAsDouble();


                        dic[Date] = PreClose;
                        dic2[Date] = item[QuoteFields.open];


                    }



                }
                catch (Exception)
                {
                    return;
                }
            }







        }


        /// <summary>
        /// Returns, for one security and exact timestamp, the requested fields read from the cached
        /// row plus values derived from it and the extra figures. The dictionary is empty when no
        /// table or row matches; a requested field that can be neither read nor derived is left
        /// out.
        /// </summary>
        public Dictionary<Field, FieldValue> GetData(Security code, DateTime time, List<QuoteField> filds)
        {


            lock (_sync)
            {
                Dictionary<Field, FieldValue> new_dic = new Dictionary<Field, FieldValue>();

                // The day of time picks the table; yyyyMMdd matches the keys handleThreadReplyData
                // writes.
                string Date = time.ToString("yyyyMMdd");
                if (caches.ContainsKey(code))
                {
                    Dictionary<string, DataTable> tables = caches[code];
                    DataTable table = null;
                    if (tables.ContainsKey(Date))
                    {


                        table = tables[Date];





                    }
                    else
                    {

                        // Without a table for that day the live-day table is tried, since the row
                        // lookup below uses the full timestamp anyway.
                        if (!tables.ContainsKey(string.Empty))
                        {

                            return new_dic;
                        }
                        else
                        {



                            table = tables[string.Empty];




                        }


                    }


                    // Exact timestamp match only; no nearest-row search.
                    DataRow row = table.Rows.Find(time);
                    if (row != null)
                    {




                        // NaN previous close makes the rise, amplitude and price-to-earnings
                        // branches below skip or yield bad values.
                        double latestPreClose = double.NaN;
                        if (PreCloses.ContainsKey(code))
                        {
                            var Closes = PreCloses[code];
                            if (Closes.ContainsKey(Date))
                            {

                                latestPreClose = Closes[Date];

                            }
                        }


                        // Set when latest is read, so the prev_close branch can compute the rise
                        // when it comes after latest in filds.
                        double latestPrice = double.NaN;
                        foreach (QuoteField id in filds)
                        {

                            int fieldId = (int)id.FieldID;


                            // The result stays keyed by the requested id; only the column looked
                            // up changes.
                            if (id.Equals(QuoteFields.bid_price_1))
                            {
                                fieldId = (int)QuoteFields.buy_in.FieldID;
                            }
                            if (id.Equals(QuoteFields.ask_price_1))
                            {
                                fieldId = (int)QuoteFields.buy_out.FieldID;
                            }



                            // Fields with a column are read from the row; the derived branches
                            // below run only for fields that have no column in the current layout.
                            if (DataColumnIndexs.ContainsKey(fieldId))
                            {
                                int column_index = DataColumnIndexs[fieldId];


                                // DataColumnIndexs describes the most recently built table, so an
                                // older, narrower table can lack the column; the field then comes
                                // back bad.
                                if (column_index >= row.ItemArray.Length)
                                {
                                    new_dic[id] = FieldValue.bad_value;
                                    continue;




                                }
                                object vv = row[column_index];
                                FieldValue fieldValue = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;
                                if (id.Equals(QuoteFields.latest) && !fieldValue.IsBad)
                                {




                                    fieldValue.TryValueAsDouble(out latestPrice);
                                    // Rise values are added only when rise_percentage is
                                    // requested. Example: latest 11 and previous close 10 give
                                    // rise_amount 1 and rise_percentage 10.
                                    if (filds.IndexOf(QuoteFields.rise_percentage) >= 0 && !double.IsNaN(latestPrice) && !double.IsNaN(latestPreClose) && latestPreClose > 0)
                                    {
                                        new_dic[QuoteFields.rise_amount] = new FieldValue(FieldDataType.Double, latestPrice - latestPreClose);
                                        new_dic[QuoteFields.rise_percentage] = new FieldValue(FieldDataType.Double, (latestPrice - latestPreClose) / latestPreClose * 100);


                                    }
                                }
                                /** 物理五档接受值为0 就当做无数据处理。
                                 **/
                                else if (id.Equals(QuoteFields.bid_price_1) ||
                                    id.Equals(QuoteFields.bid_price_2) ||
                                    id.Equals(QuoteFields.bid_price_3) ||
                                    id.Equals(QuoteFields.bid_price_4) ||
                                    id.Equals(QuoteFields.bid_price_5) ||
                                    id.Equals(QuoteFields.bid_price_6) ||
                                    id.Equals(QuoteFields.bid_price_7) ||
                                    id.Equals(QuoteFields.bid_price_8) ||
                                    id.Equals(QuoteFields.bid_price_9) ||
                                    id.Equals(QuoteFields.bid_price_10) ||
                                    id.Equals(QuoteFields.ask_price_1) ||
                                    id.Equals(QuoteFields.ask_price_2) ||
                                    id.Equals(QuoteFields.ask_price_3) ||
                                    id.Equals(QuoteFields.ask_price_4) ||
                                    id.Equals(QuoteFields.ask_price_5) ||
                                    id.Equals(QuoteFields.ask_price_6) ||
                                    id.Equals(QuoteFields.ask_price_7) ||
                                    id.Equals(QuoteFields.ask_price_8) ||
                                    id.Equals(QuoteFields.ask_price_9) ||
                                    id.Equals(QuoteFields.ask_price_10)
                                    )
                                {
                                    double bookPrice = double.NaN;




                                    // Zero is tested only when the value reads as a double; bad or
                                    // non-numeric values are returned as they are.
                                    if (fieldValue.TryValueAsDouble(out bookPrice) && bookPrice == 0)
                                    {

                                        new_dic[id] = FieldValue.bad_value;
                                        continue;

                                    }

                                }







                                // Numeric zero book prices skip this line through the continue
                                // above.
                                new_dic[id] = fieldValue;
                            }
                            else if (id.Equals(QuoteFields.prev_close))
                            {
                                // Always added, even as NaN when the previous close is unknown.
                                new_dic[id] = new FieldValue(FieldDataType.Double, latestPreClose);
                                // Repeats the rise calculation for the order where prev_close is
                                // requested after latest.
                                if (filds.IndexOf(QuoteFields.rise_percentage) >= 0 && !double.IsNaN(latestPrice) && !double.IsNaN(latestPreClose) && latestPreClose > 0)
                                {
                                    new_dic[QuoteFields.rise_amount] = new FieldValue(FieldDataType.Double, latestPrice - latestPreClose);
                                    new_dic[QuoteFields.rise_percentage] = new FieldValue(FieldDataType.Double, (latestPrice - latestPreClose) / latestPreClose * 100);


                                }

                            }
                            else if (id.Equals(QuoteFields.open))
                            {

                                // open comes from the candle data stored by
                                // HandleCandlePrecloseReplyData and is left out when that day is
                                // missing.
                                if (Opens.ContainsKey(code))
                                {
                                    var opens = Opens[code];
                                    if (opens.ContainsKey(Date))
                                    {

                                        new_dic[QuoteFields.open] = opens[Date];

                                    }
                                }


                            }
                            else if (id.Equals(QuoteFields.turnover_rate))
                            {

                                if (extra_datas.ContainsKey(code))
                                {

                                    var extraDatas = extra_datas[code];

                                    if (extraDatas.ContainsKey(QuoteFields.outstanding_shares))
                                    {
                                        FieldValue outstanding_shares = extraDatas[QuoteFields.outstanding_shares];
                                        if (!outstanding_shares.IsBad)
                                        {


                                            // Turnover rate is volume over outstanding shares
                                            // times 100: volume 5000 and 1000000 shares give 0.5.
                                            int volum_col_index = DataColumnIndexs[(int)QuoteFields.transaction_volume.FieldID];
                                            object vv = row[volum_col_index];
                                            FieldValue transaction_volume = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;

                                            if (!transaction_volume.IsBad)
                                            {

                                                double volum = 0;




                                                transaction_volume.TryValueAsDouble(out volum);
                                                double shares = 0;
                                                outstanding_shares.TryValueAsDouble(out shares);
                                                new_dic[QuoteFields.turnover_rate] = new FieldValue(FieldDataType.Double, volum / shares * 100);

                                            }



                                        }
                                        else
                                        {

                                            // A bad outstanding share count gives a bad turnover
                                            // rate, while a missing count or a bad volume leaves
                                            // the key out.
                                            new_dic[QuoteFields.turnover_rate] = FieldValue.bad_value;
                                        }

                                    }
                                }


                            }
                            else if (id.Equals(QuoteFields.price_to_earning_ratio))
                            {
                                if (extra_datas.ContainsKey(code))
                                {

                                    var extraDatas = extra_datas[code];
                                    if (extraDatas.ContainsKey(QuoteFields.JLR) &&
                                        extraDatas.ContainsKey(QuoteFields.ZGB) &&
                                        extraDatas.ContainsKey(QuoteFields.PRETYPE))
                                    {

                                        double jlr = double.NaN;
                                        double zgb = double.NaN;
                                        int pretype = 0;

                                        extraDatas[QuoteFields.JLR].TryValueAsDouble(out jlr);
                                        extraDatas[QuoteFields.ZGB].TryValueAsDouble(out zgb);
                                        extraDatas[QuoteFields.PRETYPE].TryValueAsInt32(out pretype);

                                        int colIndex = DataColumnIndexs[(int)QuoteFields.latest.FieldID];
                                        object vv = row[colIndex];
                                        FieldValue latest = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;
                                        double newlatest = double.NaN;
                                        latest.TryValueAsDouble(out newlatest);
                                        // Checks that the inputs read as numbers with a positive
                                        // PRETYPE, share count and latest price before dividing.
                                        if (!double.IsNaN(jlr) && !double.IsNaN(jlr) && pretype > 0 && zgb > 0 && !double.IsNaN(newlatest) && newlatest > 0)
                                        {

                                            // Annualises JLR per share by 4 / PRETYPE. Example:
                                            // JLR 200, ZGB 100, PRETYPE 2 give 200 / 100 * 4 / 2 =
                                            // 4, so a latest price of 20 gives 5.
                                            new_dic[QuoteFields.price_to_earning_ratio] = new FieldValue(FieldDataType.Double, newlatest / (jlr / zgb * 4 / pretype));

                                        }
                                        else
                                        {

                                            new_dic[QuoteFields.price_to_earning_ratio] = FieldValue.bad_value;

                                        }




                                    }
                                    else
                                    {
                                        new_dic[QuoteFields.price_to_earning_ratio] = FieldValue.bad_value;
                                    }
                                }
                                else
                                {

                                    new_dic[QuoteFields.price_to_earning_ratio] = FieldValue.bad_value;
                                }



                            }
                            else if (id.Equals(QuoteFields.amplitude))
                            {


                                // Amplitude uses the row's high and low, which for fetched rows
                                // are the running extremes up to that row.
                                int col_index = DataColumnIndexs[(int)QuoteFields.high.FieldID];
                                int col_index2 = DataColumnIndexs[(int)QuoteFields.low.FieldID];
                                object vv = row[col_index];
                                FieldValue high = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;
                                vv = row[col_index2];
                                FieldValue low = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;


                                if (!high.IsBad && !low.IsBad)
                                {

                                    double highValue = 0;
                                    high.TryValueAsDouble(out highValue);
                                    double lowValue = 0;
                                    low.TryValueAsDouble(out lowValue);




                                    // A NaN or zero previous close leaves amplitude out. Example:
                                    // high 11, low 9, previous close 10 give 20.
                                    if (latestPreClose > 0)
                                    {

                                        new_dic[QuoteFields.amplitude] = new FieldValue(FieldDataType.Double, (highValue - lowValue) / latestPreClose * 100);





                                    }







                                }

                            }
                            else if (id.Equals(QuoteFields.Level2commission_difference))
                            {


                                // Level2 difference is buy count minus sell count, and the ratio
                                // divides that by their sum: 300 and 100 give 200 and 50.
                                int colIndex = DataColumnIndexs[(int)QuoteFields.all_buy_count.FieldID];
                                object vv = row[colIndex];
                                FieldValue all_buy_count = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;




                                int colIndex2 = DataColumnIndexs[(int)QuoteFields.all_sell_count.FieldID];

                                vv = row[colIndex2];

                                FieldValue all_sell_count = (vv == null || !(vv is FieldValue)) ? FieldValue.bad_value : (FieldValue)vv;


                                if (!all_buy_count.IsBad && !all_sell_count.IsBad)
                                {

                                    double buyCount = 0;
                                    all_buy_count.TryValueAsDouble(out buyCount);
                                    double sellCount = 0;
                                    all_sell_count.TryValueAsDouble(out sellCount);
                                    double difference = buyCount - sellCount;
                                    double total = buyCount + sellCount;



                                    new_dic[QuoteFields.Level2commission_difference] = new FieldValue(FieldDataType.Double, difference);




                                    // The ratio is left out when both counts are zero.
                                    if (total > 0)
                                    {
                                        new_dic[QuoteFields.Level2commission_ratio] = new FieldValue(FieldDataType.Double, difference / total * 100);

                                    }

                                }





                            }
                            else if (id.Equals(QuoteFields.commission_difference))
                            {
                                try
                                {
                                    // Sums the five bid counts and the five ask counts, skipping
                                    // missing columns, empty cells and NaN values.
                                    double bidTotal = 0;
                                    foreach (var item in Level1BidFields)
                                    {
                                        if (DataColumnIndexs.ContainsKey((int)item.FieldID))
                                        {
                                            var cell = row[DataColumnIndexs[(int)item.FieldID]];
                                            if (cell != null && cell is FieldValue)
                                            {

                                                var countValue = ((FieldValue)cell).ValueAsDouble();
                                                if (!double.IsNaN(countValue))
                                                {
                                                    bidTotal += countValue;
                                                }

                                            }


                                        }


                                    }

                                    var askTotal = 0d;
                                    foreach (var item in Level1AskFields)
                                    {
                                        if (DataColumnIndexs.ContainsKey((int)item.FieldID))
                                        {
                                            var cell = row[DataColumnIndexs[(int)item.FieldID]];
                                            if (cell != null && cell is FieldValue)
                                            {

                                                var countValue = ((FieldValue)cell).ValueAsDouble();
                                                if (!double.IsNaN(countValue))
                                                {
                                                    askTotal += countValue;
                                                }

                                            }

                                        }


                                    }
                                    var total = (bidTotal + askTotal);
                                    // Example: bid total 600 and ask total 400 give a difference
                                    // of 200 and a ratio of 200 * 100 / 1000 = 20.
                                    var scaledDifference = (bidTotal - askTotal) * 100;

                                    new_dic[QuoteFields.commission_difference] = new FieldValue(FieldDataType.Double, bidTotal - askTotal);

                                    // Without any bid or ask count only the difference is
                                    // returned.
                                    if (total > 0)
                                    {
                                        new_dic[QuoteFields.commission_ratio] = new FieldValue(FieldDataType.Double, scaledDifference / total);
                                    }

                                }
                                catch (Exception)
                                {



                                }


                            }
                        }







                    }


                }
                return new_dic;
            }

        }



        /// <summary>
        /// Answers a single field for a day key given as a string; only prev_close is handled,
        /// returning NaN when it is not cached. It reads without taking _sync.
        /// </summary>
        public double GetData(Security code, string date, QuoteField id)
        {


            if (id.Equals(QuoteFields.prev_close))
            {
                double latestPreClose = double.NaN;
                if (PreCloses.ContainsKey(code))
                {
                    var Closes = PreCloses[code];
                    if (Closes.ContainsKey(date))
                    {

                        latestPreClose = Closes[date];

                    }
                }

                return latestPreClose;
            }

            // Any field other than prev_close returns 0.
            return 0;



        }

        /**
    
        push
    
    **/



        public int SubScribeDetailTrade(Security code, List<QuoteField> fields, OnDataPushChanged handler)
        {
            // Registers handler for pushes of code and, for the first subscriber of that security,
            // starts a trade-history push job and a realtime push job. The returned id is what
            // CancelSubscribe takes.
            bool NeedToSubscribe = false;

            int id = 0;
            lock (_sync)
            {
                // Uses the same counter as RequestDetailTrade.
                request_id++;

                SubScribeChangedInfos[request_id] = new SubInfo(request_id, code, fields, handler);


                // Later subscribers of a security share the push jobs started by the first one.
                if (!subscribetors.ContainsKey(code))
                {
                    NeedToSubscribe = true;


                }
                id = request_id;



            }


            // The push jobs are created outside the lock and stored under it afterwards.
            if (NeedToSubscribe)
            {
                





                var bHasLevel2Permission = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
                var ids = TrendDetailsRequestIds.DefaultFields;
                if (bHasLevel2Permission)
                {
                    ids = TrendDetailsRequestIds.Level2DefaultFields;
                }

              





                DataPushJob push_job = NewProtocol.DataCenter.SubscribeTradeHistoryV2(code,ids);
                // The handler is attached before the job is stored; its pushes go to
                // HandlePushData.
                push_job.Pushed += DoSubScribeHistoryTrade;
                lock (_sync)
                {
                    subscribetors[code] = push_job;
                }
                

                // The realtime stream asks for high, low and average price on top of the trade
                // fields; its values become the extra data merged into pushed items.
                List<QuoteField> extraFileds = new List<QuoteField>() { QuoteFields.high,QuoteFields.low, QuoteFields.average_price } ;
                extraFileds.AddRange(ids);
                DataPushJob extra_push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(code,extraFileds);
                extra_push_job.Pushed += DoSubScribeWidthExtra;
                lock (_sync)
                {
                    extra_subscribetors[code] = extra_push_job;

                }


            }


            return id;
        }

        private void DoSubScribeHistoryTrade(DataPushJob push_job, DataResponse data)
        {
            // The security is taken from the decoded push itself, not from the job.
            TradeHistoryReplyData tdata = new TradeHistoryReplyData(data as DataResponseV2);
            HandlePushData(tdata.Code, tdata);
        }


        /// <summary>
        /// Feeds realtime pushes into the extra data that HandlePushData merges and GetData reads.
        /// </summary>
        private void DoSubScribeWidthExtra(DataPushJob push_job, DataResponse data)
        {
            HandleExtraPushData(new GenericSubscribePushData(data as DataResponseV2));
        }



        /// <summary>
        /// Merges one realtime push into the extra data of the first security in the push, creating
        /// its dictionary on first use.
        /// </summary>
        private void HandleExtraPushData(GenericSubscribePushData replied_data)
        {


            lock (_sync)
            {
                // Only the first security in a push is handled.
                if (!extra_datas.TryGetValue(replied_data.GetSecurities().First(), out var dic))
                {
                    dic = new Dictionary<Field, FieldValue>();
                    extra_datas[replied_data.GetSecurities().First()] = dic;

                }


                // The dictionary created above stays even when the push has no data for that
                // security.
                var datas = replied_data.find_data_by_security(replied_data.GetSecurities().First());
                if (datas == null)
                {

                    return;
                }

                foreach (KeyValuePair<Field, object> item in datas)
                {
                    if (item.Key.Equals(QuoteFields.full_code))
                    {
                        dic[item.Key] = new FieldValue(item.Value.ToString());

                    }
                    else
                    {
                        double value;
                        item.Value.TryValueAsDouble(out value);
                        // Values flagged by IsPushNoUpdate are skipped so the last real value is
                        // kept.
                        if (value.IsPushNoUpdate())
                            continue;

                        dic[item.Key] = new FieldValue(item.Value);
                    }
                }

            }
        }


        /**
    
        unsubscribe
        
        **/
        public void CancelRequest(int request_id)
        {
            // Forgets one pending request; when no other pending request shares its security and
            // date, the key is also removed from requestors. A fetch already started still
            // completes and fills the cache.
            lock (_sync)
            {

                if (RequestChangedInfos.TryGetValue(request_id, out var info))
                {
                    var key = info.code+ info.Date;

                

                    RequestChangedInfos.Remove(request_id);


                    // Another pending request for the same key keeps the key in requestors.
                    foreach (var p in RequestChangedInfos)
                    {


                        if (p.Value.code+p.Value.Date == key)
                            return;
                    }

                    // With the key removed, a later RequestDetailTrade for it starts a new fetch
                    // even if the old one is still running.
                    if (requestors.IndexOf(key) >= 0)
                        requestors.Remove(key);

                }


            }


        }


        /// <summary>
        /// Forgets one subscription; when it was the last for its security, both push jobs are
        /// detached and stopped and the cached data is trimmed.
        /// </summary>
        public void CancelSubscribe(int request_id)
        {
            lock (_sync)
            {

                if (SubScribeChangedInfos.TryGetValue(request_id, out var info))
                {

                    SubScribeChangedInfos.Remove(request_id);




                    // Any other subscriber of the same security keeps the push jobs running.
                    foreach (var p in SubScribeChangedInfos)
                    {
                        if (p.Value.code.Equals(info.code))
                            return;
                    }


                    if (subscribetors.ContainsKey(info.code))
                    {

                        var job = subscribetors[info.code];
                        job.Pushed -= DoSubScribeHistoryTrade;
                        job.Stop();

                        subscribetors.Remove(info.code);

                        if(caches.Count>3)//留三个symbol做缓存。
                        {

                            // Removes every table of this security, dated ones included.
                            caches.Remove(info.code);

                        }
                        // With no trade-history subscription left, every cached table is dropped.
                        if (subscribetors.Count == 0)
                        {
                            caches.Clear();
                        }
                    }



                    if (extra_subscribetors.ContainsKey(info.code) )
                    {

                        var job = extra_subscribetors[info.code];
                        job.Pushed -= DoSubScribeWidthExtra;
                        job.Stop();

                        extra_subscribetors.Remove(info.code);

                        // Extra data for all securities is dropped once the last realtime job
                        // stops.
                        if(extra_subscribetors.Count==0)
                        {

                            extra_datas.Clear();

                        }



                    }

                 

                }
            }
        }



        /// <summary>
        /// Last id handed out; both requests and subscriptions take the next value under _sync.
        /// </summary>
        private int request_id = 0;

        /// <summary>
        /// Name of the DateTime key column in every table from CreateNewTable.
        /// </summary>
        private string PrimaryKeyString = "time";

        /// <summary>
        /// Guards the dictionaries and lists below while dispatcher tasks, push callbacks and
        /// callers use them.
        /// </summary>
        object _sync = new object();





        /// <summary>
        /// Security-and-date keys with a fetch in flight; a key found here makes RequestDetailTrade
        /// wait for that fetch instead of starting another.
        /// </summary>
        List<string> requestors = new List<string>();
        /// <summary>
        /// Trade-history push job per subscribed security; its presence is what lets a cached
        /// live-day table be served without refetching.
        /// </summary>
        Dictionary<Security, DataPushJob> subscribetors = new Dictionary<Security, DataPushJob>();







        /// <summary>
        /// Security, then date string (empty for the live day), then table; a live-day table can
        /// also be filed under its real date.
        /// </summary>
        private Dictionary<Security, Dictionary<string, DataTable>> caches = new Dictionary<Security, Dictionary<string, DataTable>>();



        /// <summary>
        /// Pending requests by id, each answered once and then removed by DistributeRequest.
        /// </summary>
        private Dictionary<int, RequstInfo> RequestChangedInfos = new Dictionary<int, RequstInfo>();

        /// <summary>
        /// Active subscriptions by id; they stay until CancelSubscribe.
        /// </summary>
        private Dictionary<int, SubInfo> SubScribeChangedInfos = new Dictionary<int, SubInfo>();

        /// <summary>
        /// Field id to column index for the most recently built table layout, shared by every
        /// table.
        /// </summary>
        private Dictionary<int, int> DataColumnIndexs = new Dictionary<int, int>();

        /// <summary>
        /// Previous close per security, keyed by the candle's date string.
        /// </summary>
        private Dictionary<Security, Dictionary<string, double>> PreCloses = new Dictionary<Security, Dictionary<string, double>>();

        /// <summary>
        /// Open price per security, keyed by the same date strings as PreCloses.
        /// </summary>
        private Dictionary<Security, Dictionary<string, FieldValue>> Opens = new Dictionary<Security, Dictionary<string, FieldValue>>();  

        /// <summary>
        /// Extra figures per security from realtime requests, realtime pushes and the JLR candle,
        /// used for merging pushes and deriving ratios.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, FieldValue>> extra_datas = new Dictionary<Security, Dictionary<Field, FieldValue>>();

        /// <summary>
        /// Realtime push job per subscribed security, stopped with the trade-history job.
        /// </summary>
        private Dictionary<Security, DataPushJob> extra_subscribetors = new Dictionary<Security, DataPushJob>();





       
        /// <summary>
        /// The five bid count fields summed for commission_difference.
        /// </summary>
        private List<QuoteField> Level1BidFields = new List<QuoteField>() { QuoteFields.bid_count_1, QuoteFields.bid_count_2, QuoteFields.bid_count_3, QuoteFields.bid_count_4, QuoteFields.bid_count_5 };


       
        /// <summary>
        /// The five ask count fields summed for commission_difference.
        /// </summary>
        private List<QuoteField> Level1AskFields = new List<QuoteField>() { QuoteFields.ask_count_1, QuoteFields.ask_count_2, QuoteFields.ask_count_3, QuoteFields.ask_count_4, QuoteFields.ask_count_5 };








    }




}
