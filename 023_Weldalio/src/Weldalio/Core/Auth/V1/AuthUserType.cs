/*
 * How a user authenticates; AccountPassword is zero and therefore the default.
 */
namespace Weldalio.Core.Auth.V1
{
    public enum AuthUserType
    {
        AccountPassword = 0,
        Guest = 1,
        ThirdParty = 2,
        ScanOrSms = 3,
    }
}
