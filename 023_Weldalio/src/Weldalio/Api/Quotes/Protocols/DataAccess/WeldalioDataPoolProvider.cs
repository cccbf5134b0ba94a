/*
 * Adapts the static DataPool to the IDataPoolProvider interface. Each member passes its arguments
 * unchanged to the DataPool method of the same name and returns its result, so callers can depend
 * on the interface rather than the static class.
 */
using System.Collections.Generic;

using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders;

using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.DataAccess;

/// <summary>D2数据快照提供器</summary>
internal class WeldalioDataPoolProvider : IDataPoolProvider
{
    /// <summary>
    /// Reads one field of one security as a double straight from DataPool, with no conversion or
    /// caching here.
    /// </summary>
    public double GetDoubleValue(Security security, QuoteField field) =>
        DataPool.GetDoubleValue(security, field);

    /// <summary>
    /// 获取股票指定字段快照
    /// </summary>
    /// <param name="security">证券</param>
    /// <param name="fields">字段</param>
    /// <param name="dic">字段结果</param>
    /// <returns>字段结果存储的Dic</returns>
    public Dictionary<Field, object> GetFieldObjects(Security security, List<QuoteField> fields,
        IDictionary<Field, object> dic = null) => DataPool.GetFieldObjects<Field>(security, fields, dic);

    /// <summary>
    /// The non-generic overload above fixes T to Field. This one passes the caller's T through, so
    /// the returned dictionary's key type matches the type of the supplied dic.
    /// </summary>
    public Dictionary<T, object> GetFieldObjects<T>(Security security, List<QuoteField> fields,
        IDictionary<T, object> dic = null) where T : Field =>
        DataPool.GetFieldObjects(security, fields, dic);

    /// <summary>
    /// 根据字段ID 以及证券代码 获取YC资讯内容
    /// </summary>
    /// <param name="security">证券代码</param>
    /// <param name="field">字段ID</param>
    /// <returns>字段</returns>
    public object GetValue(Security security, QuoteField field) =>
        DataPool.GetValue(security, field);

    /// <summary>合并数据到快照</summary>
    public void MergeDataTable<T>(Security security, Dictionary<T, object> data, bool isPush) where T : Field =>
        DataPool.MergeDataTable(security, data, isPush);
}
