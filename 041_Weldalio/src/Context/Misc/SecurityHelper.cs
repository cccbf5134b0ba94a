/*
 * Forwards security name lookups to the SDK's SecurityNameHelper, returning its task unawaited for
 * the caller to await.
 */
using Weldalio.Core;
using Weldalio.Sdk.SecurityName;
using Weldalio.Util;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    internal class SecurityHelper : Singleton<SecurityHelper>, ISecurityHelper
    {
        public Task<string> GetSecurityName(Security selectedSecurity)
        {
            return SecurityNameHelper.GetSecurityName(selectedSecurity);
        }
    }
}
