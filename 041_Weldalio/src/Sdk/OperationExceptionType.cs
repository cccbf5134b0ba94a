/*
 * Reasons an operation failed: a missing or invalid access token, a network error, or a user
 * abort.
 */
namespace Weldalio.Sdk
{
    public enum OperationExceptionType
    {
        NoAccessToken,
        AccessTokenUnvalid,
        NetWorkError,
        AbortByUser
    }
}
