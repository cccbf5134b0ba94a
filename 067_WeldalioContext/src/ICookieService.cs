/*
 * Supplies a cookie string asynchronously and can be resolved through ContextServiceLocator.
 */
using System.Threading.Tasks;

namespace Weldalio.Context
{
    public interface ICookieService : IContextService
    {
        Task<string> GetCookie();
    }
}
