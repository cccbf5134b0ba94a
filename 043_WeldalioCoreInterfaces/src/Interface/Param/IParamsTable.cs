/*
 * Generic form of the RequstModels/UnRequstModels pair, exposed as get-only lists of any parameter
 * type.
 */
using System.Collections.Generic;
#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Param
{
    public interface IParamsTable<TParameters>
    {
        IList<TParameters> UnRequstModels { get; }

        IList<TParameters> RequstModels { get; }
    }
}
