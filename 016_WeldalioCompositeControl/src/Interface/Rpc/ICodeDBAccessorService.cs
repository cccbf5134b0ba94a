using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The local code database the host registers with AppService: a code's entry, or null when
    /// the database does not hold it.
    /// </summary>
    public interface ICodeDBAccessorService
    {
        CodeModel GetCodeModel(string code);

        /// <summary>The entries a typed key matches (code, trading code or name).</summary>
        Task<List<CodeModel>> GetCodeModelByKeyAsync(string key);
    }
}
