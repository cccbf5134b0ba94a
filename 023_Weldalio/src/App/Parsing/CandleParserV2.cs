/*
 * Does the same candle parsing for version-two responses, whose values come wrapped and are
 * unwrapped through their value member. The security comes from the response's extra dictionary
 * instead of a header row, and it is not checked against the requested securities. Every row in
 * the list dictionary counts as a candle row. A null reply is built fresh with the extra fields
 * copied into DataEx, and an existing reply is merged by time key.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Snapshots;

namespace App.Parsing
{
    internal partial class CandleParserV2: ICandleParser
    {
        public ICandleReplyData CreateReplyInstance(Security security, int count)
        {
            return new CandleReplyData(security, count);
        }
        
        public void Parse(IResponse response, ICandleQuoteParameters parameters, ref ICandleReplyData data)
        {
            var repsonseV2 = response as DataResponseV2;

            // A response that is not version two, or is marked bad, leaves data unchanged.
            if (repsonseV2 is null || repsonseV2.IsBad)
            {
                return;
            }
            
            
            var arrayDictionary = repsonseV2.GetListDictionary();
            var reply = repsonseV2.GetExtraDic();
            

            // full_code is read by indexer, with no presence check, and then converted to a
            // security.
            var security = Weldalio.Core.Security.FromString(reply[QuoteFields.full_code].ValueAsString());

            if (data is null)
            {
                // The count is the total row count, because version two keeps extra fields apart
                // from the rows.
                data = CreateReplyInstance(security, arrayDictionary.Count);
                
                foreach (var item in arrayDictionary)
                {
                    var _quotetable = item.ToDictionary(x => x.Key as Weldalio.Core.QuoteField, x => x.Value.value);
                    var tableTime = ParseTime(parameters, _quotetable);;
                    data.Data.Add(_quotetable);
                    data.TimeToDictionary[tableTime] = _quotetable;
                }
                
                foreach (var item in reply)
                {
                    data.DataEx[item.Key] = item.Value.value;
                }
            }
            else
            {
                // On the merge path, the extra dictionary is read but never copied into DataEx.
                ProcessData(parameters, data, arrayDictionary);
            }
        }
        
        private static void ProcessData(ICandleQuoteParameters parameters, ICandleReplyData reply, List<Dictionary<Weldalio.Core.Field, FieldValue>> dataRespond)
        {
            foreach (var tableDatas in dataRespond)
            {
                // A plain-value copy of the row is made only so ParseTime can compute the key; the
                // write-back below unwraps each value again.
                var tableTime = ParseTime(parameters, tableDatas.ToDictionary(x => (QuoteField)x.Key, x => x.Value.value));
                if (reply.TimeToDictionary.TryGetValue(tableTime, out var tableDic))
                {
                    foreach (var tableData in tableDatas)
                    {
                        if (!(tableData.Key as QuoteField).Equals(QuoteFields.date_time))
                        {
                            tableDic[tableData.Key as QuoteField] = tableData.Value.value;
                        }
                    }
                }
            }
        }
    }
}
