/*
 * Reasons an operation failed, and permission levels with explicit values 1, 2 and 99.
 */
using System.Collections.Concurrent;

namespace Weldalio.Common
{
    public enum OperationExceptionType
    {
        NoAccessToken,
        AccessTokenUnvalid,
        NetWorkError,
        AbortByUser
    }

    public enum PermissionLevel
    {
        Permission1=1,
        Permission2=2,
        Permission99=99
    }
}
