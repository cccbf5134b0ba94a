/*
 * Result codes: zero for success, one for WeldalioException, minus one for anything else.
 */
namespace Domain.Shared.Enum
{
    public enum ErrorCode
    {
        Ok = 0,
        WeldalioException = 1,
        Other = -1
    }
}
