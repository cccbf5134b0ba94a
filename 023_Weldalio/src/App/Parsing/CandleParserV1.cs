/*
 * Turns a version-one data response into candle reply data for one security. The response is first
 * checked for type and bad status. The security is then read from the first row carrying full_code
 * and must be one of the requested securities. Rows that carry date_time become candle rows, and a
 * row without it supplies the extra fields. When no reply exists yet, a new one is built and each
 * row is indexed by the time that ParseTime derives from it. Otherwise, new values are merged into
 * rows already indexed under the same time.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using App.Text;
using Snapshots;

namespace App.Parsing
{
    internal partial class CandleParserV1: ICandleParser
    {
        public ICandleReplyData CreateReplyInstance(Security security, int count)
        {
            return new CandleReplyData(security, count);
        }
        
        public void Parse(IResponse response, ICandleQuoteParameters parameters, ref ICandleReplyData data)
        {
            // Any other response type, or a bad response, returns without touching data, so the
            // caller's reply stays as it was.
            if (!(response is DataResponseV1 repsonseV1) || FieldValueExtension.IsBad(repsonseV1))
            {
                return;
            }
            
            var arrayDictionary = repsonseV1.AsListDictionary();
            var headerDictionary =
                arrayDictionary.FirstOrDefault(x => x.ContainsKey(QuoteFields.full_code));

            // With no full_code the security cannot be known, so an error is logged and nothing is
            // parsed.
            if (headerDictionary is null || !headerDictionary.TryGetValue(QuoteFields.full_code, out var codeObj))
            {
                Logger.Error(StringTable.Text184(), true);
                return;
            }
            
            var security = Weldalio.Core.Security.FromString(codeObj.ValueAsString());
            // An empty security list fails the Any check, so every response is rejected in that
            // case.
            if (!parameters.Securities.Any() || !parameters.Securities.Contains(security))
            {
                Logger.Error(string.Format(StringTable.Text185(), security), true);
                return;
            }
            
            // dataCount counts only rows with date_time and becomes the count passed to
            // CreateReplyInstance.
            var dataCount = 0;
            List<Dictionary<Weldalio.Core.Field, object>> headerDictionaries = new List<Dictionary<Weldalio.Core.Field, object>>();
            IDictionary<QuoteField, object> dataDictionary = new Dictionary<QuoteField, object>();
            foreach (var dictionary in arrayDictionary)
            {
                if (dictionary.ContainsKey(QuoteFields.date_time))
                {
                    dataCount++;
                    headerDictionaries.Add(
                        dictionary.ToDictionary(x => (Weldalio.Core.Field) x.Key, x => x.Value));
                }
                else
                {
                    // dataDictionary is reassigned on each row without date_time, so when several
                    // such rows exist only the last one ends up in DataEx.
                    dataDictionary = dictionary.ToDictionary(x => (Weldalio.Core.QuoteField) x.Key, x => x.Value);
                }
            }

            // A null reply means nothing has been collected yet, so a full reply is built; a
            // non-null reply goes to the merge path and its DataEx is left as it is.
            if (data is null)
            {
                data = CreateReplyInstance(security, dataCount);
                foreach (var item in headerDictionaries)
                {
                    var _quotetable = item.ToDictionary(x => x.Key as QuoteField, x => x.Value);
                    var tableTime = ParseTime(parameters, _quotetable);
                    data.Data.Add(_quotetable);
                    
                    // The indexer overwrites on a repeated time: two rows at the same time both
                    // stay in Data, but the map points only at the second.
                    data.TimeToDictionary[tableTime] = _quotetable;
                }
                
                foreach (var item in dataDictionary)
                {
                    data.DataEx[item.Key] = item.Value;
                }
            }
            else
            {
                ProcessData(parameters, data, headerDictionaries);
            }
        }
        
        /// <summary>
        /// For each incoming row, ParseTime gives a time key, and the existing row under that key
        /// is updated field by field in place. Rows whose time is not already indexed are dropped,
        /// not added. For example, an existing row at T with close 10 and an incoming row at T with
        /// close 11 leave close at 11, while an incoming row at a new time T2 changes nothing.
        /// </summary>
        private static void ProcessData(ICandleQuoteParameters parameters, ICandleReplyData reply, List<Dictionary<Weldalio.Core.Field, object>> dataRespond)
        {
            foreach (var tableDatas in dataRespond)
            {
                var tableTime = ParseTime(parameters, tableDatas);
                if (reply.TimeToDictionary.TryGetValue(tableTime, out var tableDic))
                {
                    foreach (var tableData in tableDatas)
                    {
                        // date_time is not copied, so the stored row keeps the value it was
                        // indexed under.
                        if (!(tableData.Key as QuoteField).Equals(QuoteFields.date_time))
                        {
                            tableDic[tableData.Key as QuoteField] = tableData.Value;
                        }
                    }
                }
            }
        }
    }
}
