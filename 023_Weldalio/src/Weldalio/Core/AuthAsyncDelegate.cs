using Weldalio.Core.Auth.V1;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    /// <summary>
    /// Exchanges a login token for an auth token asynchronously.
    /// </summary>
    public delegate Task<AuthTokenV1> AuthAsyncDelegate(AuthLoginTokenV1 loginToken);
}
