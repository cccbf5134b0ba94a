/*
 * Account types; Unkonw at zero is the default of an unset field.
 */
namespace Weldalio.Core.Auth.V1
{
    public enum AuthAccountType
    {
        Unkonw = 0,
        Normal = 1,
        Thirty = 2,
    }
}
