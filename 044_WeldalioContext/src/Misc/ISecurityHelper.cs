/*
 * Looks up a security's display name asynchronously, returning it as a Task of string.
 */
using Weldalio.Core;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 证券辅助
    /// </summary>
    public interface ISecurityHelper : IWeldalioInterface
    {
        Task<string> GetSecurityName(Security security);
    }
}
