/*
 * Trade view settings: whether the data came from the super trade cache, and the current time.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using System;

namespace Weldalio.Sdk
{
    public interface ITradeInterface
    {
        bool IsDataFromSuperTradeCache { set; get; }
        //据此去请求历史数据的截止时间
        DateTime CurTime { get; set; }
    }
}
