/*
 * Holds RequstModels and UnRequstModels, two lists that start empty so callers can add to them
 * without a null check.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Api.Quotes.OrdersLevel
{
    class ParamsTable<T> : IParamsTable<T>
    {
        public IList<T> RequstModels { get; set; } = new List<T>();
        public IList<T> UnRequstModels { get; set; } = new List<T>();
    }
}
