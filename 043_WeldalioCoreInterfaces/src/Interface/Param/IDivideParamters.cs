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
    }
}

namespace Weldalio.Core
{
    using Weldalio.Core.Interfaces.Interface.Param;

    /// <summary>
    /// The division every IDivideParamters does, written once for all of them (in
    /// Weldalio.Core, which the quote dispatchers' callers import).
    /// </summary>
    public static class DivideParamtersExtension
    {
        /// <summary>
        /// Mutates its argument: afterwards parameters holds only the models that were not turned
        /// into requests.
        /// </summary>
        public static IList<TParameters> GetRequestParameters<TParameters>(this IDivideParamters<TParameters> divider, List<TParameters> parameters)
        {
            var result = new List<TParameters>();
            // Every model is converted before the list is cleared, because clearing first would
            // leave nothing to convert.
            var t = parameters.Select(param => divider.GetRequestModel(param)).ToList();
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
