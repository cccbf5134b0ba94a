/*
 * Runs asynchronous content checks on text, tagged by app id, and on images.
 */
using System.Threading.Tasks;

namespace Weldalio.Context
{
    public interface IContentSecurityChecker : IWeldalioInterface
    {
        Task<SecurityCheckResult> CheckTextAsync(SecurityAppId appID, string content);

        Task<SecurityCheckResult> CheckImageAsync(string content);
    }
}
