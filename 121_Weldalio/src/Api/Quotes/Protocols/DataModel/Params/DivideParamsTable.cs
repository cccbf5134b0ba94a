/*
 * Splits models of type T into two lists, RequstModels and UnRequstModels, which both start empty
 * rather than null.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.DataModel;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

internal class DivideParamsTable<T> : IParamsTable<T>
{
    public IList<T> RequstModels { get; set ; }=new List<T>();
    public IList<T> UnRequstModels { get; set; }=new List<T> ();
}
