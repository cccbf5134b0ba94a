/*
 * Supplies two industry-name fields for securities. GetFieldData asks the data center once, for
 * the securities themselves and, when the second field is wanted, for the related securities the
 * graph returns. The reply is regrouped per input security with a "--" placeholder, and each
 * related security's industry is copied into the second field.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Weldalio.Core.Interfaces;

namespace Weldalio.Sdk.Biz.Request
{
    public class RequestBelongIndustryNameV2 : IFieldRquestInterface
    {
        static List<QuoteField> quoteFields = new List<QuoteField>{
            QuoteFields.industry,
            QuoteFields.ZGIndustry
        };

        public bool IsFilter(Field field)
        {
            return quoteFields.Contains(field);
        }

        /// <summary>
        /// 向数据中心请求当前证券的所属行业信息
        /// </summary>
        /// <param name="Codes">当前证券集合</param>
        /// <param name="fields">所需字段</param>
        /// <returns></returns>
        public async Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(List<Security> Codes, List<Field> fields)
        {
            // The input securities join the request only when the industry field is asked for.
            var req = new List<Security>();
            if (fields.Contains(QuoteFields.industry))
            {
                req.AddRange(Codes);
            }
            
            var isHasZGIndustry = false;
            if (fields.Contains(QuoteFields.ZGIndustry))
            {
                req.AddRange(NewUndirectedGraph.Instance.Query(Codes));
                isHasZGIndustry = true;
            }
            var response = new RealtimeReplyData(await NewProtocol.DataCenter.RequestBelongIndustryNameV2(req));
            var res = new Dictionary<Security, Dictionary<Field, object>>();
            // Only input securities become keys, and the entries for related securities stay in
            // the reply. When only the second field is asked for, the inputs are not requested, so
            // an input missing from the reply starts with the industry placeholder.
            foreach (var security in Codes)
            {
                if(response.data.ContainsKey(security))
                {
                    res[security] = response.data[security];
                }
                else
                {
                    res[security] = new Dictionary<Field, object>
                    {
                        {
                            QuoteFields.industry, "--"
                        }
                    };
                }

                if (isHasZGIndustry)
                {
                    // When the related security's reply holds an industry, that value becomes this
                    // security's second field; otherwise the field is left unset.
                    var bond = NewUndirectedGraph.Instance.BondsQuery(security);
                    if (response.data.ContainsKey(bond) && response.data[bond].TryGetValue(QuoteFields.industry, out var bondIndustry))
                    {
                        if (!res.ContainsKey(security))
                        {
                            res[security] = new Dictionary<Field, object> {
                                {
                                    QuoteFields.ZGIndustry, "--"
                                }
                            };
                        }

                        res[security][QuoteFields.ZGIndustry] = bondIndustry;
                    }
                }
            }
            return res;
        }
    }
}
