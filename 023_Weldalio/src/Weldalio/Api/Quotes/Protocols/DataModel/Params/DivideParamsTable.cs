/*
 * Holds two lists of parameter models, one for requested items and one for unrequested items, each
 * starting empty rather than null.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Param;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;
internal class DivideParamsTable<T> : IParamsTable<T>
{
    public IList<T> RequstModels { get; set; } = new List<T>();

    public IList<T> UnRequstModels { get; set; } = new List<T>();
}
