using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Sdk.DataApi
{
    public static class ResponseSpecificDataExtension
    {
        /// <summary>
        /// 将该结果集转为标的键值对
        /// </summary>
        /// <param name="data"></param>
        /// <param name="fieldList"></param>
        /// <returns></returns>
        public static Dictionary<Security, Dictionary<Field, object>> ToFieldDictionary(this ResponseSpecificData data, IEnumerable<TelsatixIndexField> fieldList)
        {
            Dictionary<Security, Dictionary<Field, object>> resultDict = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var item in data.Data)
            {
                var security = item.Security;
                // Null or bad securities are skipped, and a security seen twice keeps only its
                // last row.
                if (Security.IsNullOrBad(security))
                    continue;

                var securityDict = new Dictionary<Field, object>();
                resultDict[security] = securityDict;

                foreach (var field in fieldList)
                {
                    // FindIndex gives -1 when the TelsatixId is missing, so the lookup below then
                    // finds no cell with Idx -1 and yields null.
                    var index = data.Indexes.FindIndex(it => it.IndexId == field.TelsatixId);
                    var value = item.Data.FirstOrDefault(it => it.Idx == index)?.Value;
                    securityDict[field] = value;
                }
            }

            return resultDict;
        }

        /// <summary>
        /// The same table for the data API's own fields (DataApiFieldHelper's requests), whose
        /// index in the reply is their IndexId.
        /// </summary>
        public static Dictionary<Security, Dictionary<Field, object>> ToFieldDictionary(this ResponseSpecificData data, IEnumerable<DataApiField> fieldList)
        {
            var resultDict = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var item in data.Data)
            {
                if (Security.IsNullOrBad(item.Security))
                    continue;
                var securityDict = new Dictionary<Field, object>();
                resultDict[item.Security] = securityDict;
                foreach (var field in fieldList)
                {
                    var index = data.Indexes.FindIndex(it => it.IndexId == field.IndexId);
                    securityDict[field] = item.Data.FirstOrDefault(it => it.Idx == index)?.Value;
                }
            }
            return resultDict;
        }
    }
}
