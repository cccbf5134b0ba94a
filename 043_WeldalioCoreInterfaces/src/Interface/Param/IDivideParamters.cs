using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Interfaces.Interface.Param
{
    /// <summary>
    /// 作用：将一个参数集合转成一个参数集合
    /// </summary>
    public interface IDivideParamters<TParameters>
    {
        IParamsTable<TParameters> GetRequestModel(TParameters dataModel);

        /// <summary>
        /// Mutates its argument: afterwards parameters holds only the models that were not turned
        /// into requests.
        /// </summary>
        IList<TParameters> GetRequestParameters(List<TParameters> parameters)
        {
            var result = new List<TParameters>();
            // Every model is converted before the list is cleared, because clearing first would
            // leave nothing to convert.
            var t = parameters.Select(param => GetRequestModel(param)).ToList();
            parameters.Clear();
            t.ForEach(item =>
            {
                parameters.AddRange(item.UnRequstModels);
                result.AddRange(item.RequstModels);
            });
            return result;
        }
    }
}
