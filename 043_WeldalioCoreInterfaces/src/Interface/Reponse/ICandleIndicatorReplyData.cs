/*
 * Indicator reply made of two untyped object lists, Describes and PlotData, so consumers must cast
 * each item.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface ICandleIndicatorReplyData
    {
        List<object> Describes { get; set; }

        List<object> PlotData { get; set; }
    }
}
