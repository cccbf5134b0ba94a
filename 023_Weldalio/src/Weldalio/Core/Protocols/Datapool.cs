/*
 * Routes quote field reads and writes to one DataPoolImpl store per trade class, kept in a
 * concurrent dictionary and created on first request. Reads for securities outside the US markets
 * all go to the ExchangeTrade store. US reads are split by each field's trade class and gathered
 * into one dictionary. Writes go to the ExchangeTrade store. Clear discards every store, so the
 * next access starts from a new empty one.
 */
using Weldalio.Api.Quotes.Protocols.Infrastructure;
using Weldalio.DataModel.Business;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;


namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// datapool主表结构
    /// </summary>
    public static partial class DataPool
    {
        /// <summary>
        /// 判断是否属于美股
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        private static bool IsUSAShareMarket(Security security)
        {
            bool isUsa = security.Market.IsOneOfUsa();
            return isUsa;
        }

        /// <summary>
        /// GetOrAdd may run the factory more than once under contention, but only one instance is
        /// stored and returned for each key.
        /// </summary>
        static ConcurrentDictionary<TradeClass, DataPoolImpl> _datapool = new ConcurrentDictionary<TradeClass, DataPoolImpl>();
        
        /// <summary>
        /// 获取指定交易类别的DataPool
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static DataPoolImpl GetDataPool(TradeClass Key)
        {
            return _datapool.GetOrAdd(Key, k => new DataPoolImpl());
        }


        /// <summary>
        /// 通过这个的方法来获取特定market名称下的数据，通过feild的不同来对应datapool的来源
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <param name="dic">传入Dictionary，直接增加新的数据或者覆盖已有数据</param>
        /// <returns></returns>
        public static Dictionary<Field, FieldValue> GetFieldValues(Security security, List<QuoteField> fields, Dictionary<Field, FieldValue> dic = null)
        {
            // Non-US securities ignore each field's FieldTradeClass and read everything from
            // ExchangeTrade.
            if (!IsUSAShareMarket(security))
            {
                var holder = GetDataPool(TradeClass.ExchangeTrade);
                return holder.GetFieldValues(security, fields, dic);
            }
            // A caller-supplied dic is filled in place and returned, so entries it already holds
            // may be overwritten. Every trade-class group writes into this same dictionary.
            var retDic = dic == null ? new Dictionary<Field, FieldValue>() : dic;
            var groups = fields.GroupBy(g => g.FieldTradeClass);
            foreach (var group in groups)
            {
                var holder = GetDataPool(group.Key);
                holder.GetFieldValues(security, group.ToList(), retDic);
            }
            return retDic;
        }

        /// <summary>
        /// 获取多个数据的值
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static Dictionary<Field, object> GetFieldObjects(Security security, List<QuoteField> fields, Dictionary<Field, object> dic = null)
        {
            // Delegates to the generic overload with Field as the key type.
            return GetFieldObjects<Field>(security, fields, dic);
        }

        /// <summary>
        /// 通过它获得单个数据的项值
        /// </summary>
        /// <param name="security"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static object GetValue(Security security, QuoteField field)
        {
            var dp = GetDataPool(field.FieldTradeClass);
            return dp.GetValue(security, field);
        }

        /// <summary>
        /// 获取double型数据
        /// </summary>
        public static double GetDoubleValue(Security security, QuoteField field)
        {
            var v = GetValue(security, field);
            // Only a boxed double is returned as it is. Null or any other type, including other
            // numeric types, gives NaN.
            if (v is double d)
                return d;

            return double.NaN;
        }
        /// <summary>
        /// 市场切换或者数据正常切换，判断datapool是否是预期内正确的数据datatable
        /// </summary>
        /// <param name="mainMarketName"></param>
        public static void MarketChanged(string mainMarketName)
        {
            var dp = GetDataPool(TradeClass.ExchangeTrade);
            dp.MarketChanged(mainMarketName);
        }
        /// <summary>
        /// 全部刷新
        /// </summary>
        public static void Clear()
        {
            // Stores are removed, not emptied, so a DataPoolImpl a caller already holds keeps its
            // old data.
            _datapool.Clear();
        }

        /// <summary>
        /// 这种方法更加方便一些
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="security"></param>
        /// <param name="isPush"></param>
        /// <param name="data"></param>
        public static void MergeDataTable<T>(Security security, Dictionary<T, object> data, bool isPush = false) where T : Field
        {
            // Writes target ExchangeTrade whatever the security's market is.
            GetDataPool(TradeClass.ExchangeTrade)
                ?.MergeDataTable<T>(security, data, isPush);
        }

        public static Security MergeDataTable(Dictionary<QuoteField, object> data, bool isPush)
        {
            if (data == null)
                return Security.BadSecurity;

            // The security is found through whichever key has the FieldID of full_code, matched by
            // id rather than by key identity.
            var field = data.Keys.FirstOrDefault(i => i.FieldID == QuoteFields.full_code.FieldID);

            if (field == null)
            {
                return Security.BadSecurity;
            }

            // The value may already be a Security. Otherwise its string form is parsed with
            // Security.FromString.
            Security security = data[field] as Security;

            if (security == null)
            {
                string code = data[field].ToString();

                security = Security.FromString(code);
            }

            // Null data, a missing code key, or a code that does not parse all return
            // Security.BadSecurity, and nothing is merged.
            if (Security.IsNullOrBad(security))
            {
                return Security.BadSecurity;
            }

            // Calls the generic overload with QuoteField as T.
            MergeDataTable(security, data, isPush);

            return security;
        }
    }
}
