/*
 * Supplies plugin context asynchronously as a dictionary keyed by string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    public interface IClawContext
    {
        Task<Dictionary<string, object>> GetPluginContext();
    }
}
