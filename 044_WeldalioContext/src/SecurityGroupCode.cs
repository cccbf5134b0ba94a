namespace Weldalio.Context
{
    /// <summary>
    /// The numeric code that IReadOnlySecurityGroup.TryGetSecurity looks a group's security up by:
    /// the security's code read as a number ("000001" is 1).
    /// </summary>
    public static class SecurityGroupCode
    {
        public static bool Is(Core.Security security, uint code)
        {
            return security != null && uint.TryParse(security.Code?.ToString(), out var number) && number == code;
        }
    }
}
