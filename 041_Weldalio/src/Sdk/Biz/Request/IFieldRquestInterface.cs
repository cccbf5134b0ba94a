using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk.Biz.Request
{
    /// <summary>
    /// Fetches field values for securities in bulk.
    /// </summary>
    public interface IFieldRquestInterface
    {
        /// <summary>
        /// The result maps each security to the values of its requested fields.
        /// </summary>
        Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(List<Security> Codes, List<Field> fields);

        /// <summary>
        /// Returns true for fields this source does not serve.
        /// </summary>
        bool IsFilter(Field field);
    }
}
