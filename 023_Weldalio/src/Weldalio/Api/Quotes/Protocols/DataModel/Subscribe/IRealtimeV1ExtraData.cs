/*
 * Carries extra field values keyed by string, replaceable as a whole dictionary through the
 * setter.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    public interface IRealtimeV1ExtraData
    {
        /// <summary>
        /// 包含当前推送中不在用户传入字段列表中，但是用来构建的基础字段数据
        /// </summary>
        IDictionary<string, FieldValue> ExtraData { get; set; }
    }
}
