/*
 * Builds a per-security map of quote field values from a set of data responses. The constructor
 * first seeds one row for each requested security: full_code holds the Security itself and every
 * other field is an empty string. Each non-bad response is then flattened into a table, and its
 * rows replace the seeded rows whose full_code matches a requested security. Statistics are
 * recorded from the start time after the responses are processed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using App.Text;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public class SensitiveParameterReplyData : ReplyData
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly Dictionary<Security, Dictionary<Field, object>> _data = new Dictionary<Security, Dictionary<Field, object>>();
        public SensitiveParameterReplyData(IEnumerable<DataResponseV2> dataResponseV2, IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
        {
            var start = DateTime.Now;

            if (securities != null)
            {
                #region 遍历股票,初始化数据存储列表

                foreach (var security in securities)
                {
                    var subRow = new Dictionary<Field, object>();
                    subRow[QuoteFields.full_code] = security;

                    this.data[security] = subRow;

                    foreach (var field in fields)
                    {
                        if (!field.Equals(QuoteFields.full_code))
                            subRow[field] = ""; //初始化为空字符串
                    }
                }
                #endregion end 遍历股票,初始始化数据存储列表

                foreach (var result in dataResponseV2)
                {
                    // Bad responses add no rows but are still passed to AddStatisticInfo below.
                    if (result.IsBad) continue;

                    ToDataTable(result, securities);
                }

                //增加统计数据
                AddStatisticInfo(dataResponseV2, start);
            }
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<Security, Dictionary<Field, object>> data => _data;
        
        private void ToDataTable(DataResponseV2 dataResponse, IEnumerable<Security> securities)
        {

            //返回的table
            var returnTable = dataResponse.AsMergedSingleDataTable();
            int rowCount = 0;

            #region 对返回的table进行遍历
            foreach (DataRow eachReturnRow in returnTable.Rows)
            {
                var subRow = new Dictionary<Field, object>();

                // Stays bad when the row has no full_code column, so such rows are dropped at the
                // end.
                Security security = Security.BadSecurity;

                #region 对返回的表按行根据股票代码和qid生成标准型对象

                foreach (DataColumn eachReturnColumn in returnTable.Columns)
                {
                    //不处理__QUERY__ID___
                    if (eachReturnColumn.ColumnName.Contains(StringTable.CachedString938()))
                        continue;

                    //qid应保留完整字符
                    uint qid = Convert.ToUInt32(eachReturnColumn.ColumnName.Substring(6));
                    // The qid is parsed from the column name after its first six characters, so a
                    // non-numeric remainder throws.
                    var field = DataModelConstants.GetQuoteField(qid, TradeClass.Stock);

                    subRow[field] = eachReturnRow[eachReturnColumn];

                    if (field == QuoteFields.full_code)
                    {
                        // Matched by string form against the requested securities; with no match
                        // FirstOrDefault gives null and the row is skipped.
                        security = securities.FirstOrDefault(x => x.ToString().Equals(eachReturnRow[eachReturnColumn].ToString()));
                        if (security != null)
                            subRow[field] = security;
                    }
                }
                #endregion

                // Replaces the seeded row wholesale, so fields absent from this table lose their
                // empty-string placeholder.
                if (!Security.IsNullOrBad(security))
                    data[security] = subRow;

                rowCount++;
            }
            #endregion
        }
    }
}
