/*
 * Builds a field map for a fixed list of securities from V2 responses. Each requested security is
 * pre-filled with "--" for every requested field. Each good response's merged data table is then
 * read row by row, with column names turned into field ids. A row's values are copied in only when
 * its full_code matches a requested security by string. Only listed securities ever appear in
 * data.
 */
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Weldalio.Core
{
    public class SensitiveParameterReplyData : ReplyData
    {
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new Dictionary<Security, Dictionary<Field, object>>();

        public SensitiveParameterReplyData(IEnumerable<DataResponseV2> dataResponseV2, IEnumerable<Security>? securities, IEnumerable<QuoteField> fields)
        {
            DateTime startTime = DateTime.Now;
            // A null list returns with data empty and no parse times recorded.
            if (securities == null)
            {
                return;
            }

            foreach (var security in securities)
            {
                Dictionary<Field, object> d = new Dictionary<Field, object>();
                d[QuoteFields.full_code] = security;
                data[security] = d;
                foreach (var f in fields)
                {
                    if (!f.Equals(QuoteFields.full_code))
                    {
                        d[f] = "--";
                    }
                }
            }
            // Responses are applied in order, so a later row for the same security overwrites
            // earlier values.
            foreach (var response in dataResponseV2)
            {
                if (response.IsBad == false)
                {
                    LoadResponseV2(response,securities);
                }
            }

            AddStatisticInfo(dataResponseV2, startTime);
        }

        /// <summary>
        /// Builds a field map for each row, then resolves the row's security from its full_code
        /// column.
        /// </summary>
        private void LoadResponseV2(DataResponseV2 dataResponseV2,IEnumerable<Security> securities)
        {
            DataTable dt = dataResponseV2.AsMergedSingleDataTable();
            int r = 0;
            foreach (DataRow row in dt.Rows)
            {
                Dictionary<Field, object> o = new Dictionary<Field, object>();
                Security se = Security.BadSecurity;
                foreach (DataColumn c in dt.Columns)
                {
                    // Columns whose name contains "_copy" are not read.
                    if (!c.ColumnName.Contains("_copy"))
                    {
                        // The column name must have a 6-character prefix before the numeric id.
                        // For example, "Field_13" yields "13" and then id 13. A tail that is not a
                        // number makes Convert.ToUInt32 throw.
                        QuoteField q = DataModelConstants.GetQuoteField(Convert.ToUInt32(c.ColumnName.Substring(6)));
                        o[q] = row[c];
                        if (q == QuoteFields.full_code)
                        {
                            // The cell is compared with each requested security's ToString. When a
                            // match is found, the Security object replaces the raw cell value in
                            // the row map.
                            se = securities.FirstOrDefault(x => { return x.ToString().Equals(row[c].ToString());});
                            if (se != null)
                            {
                                o[q] = se;
                            }
                        }
                    }
                }
                // Unmatched rows are dropped. A matched row's values overwrite the "--"
                // placeholders, so fields missing from the reply keep their dash.
                if (!Security.IsNullOrBad(se))
                    foreach (var kv in o)
                        data[se][kv.Key] = kv.Value;
                ++r;
            }
        }
    }
}
