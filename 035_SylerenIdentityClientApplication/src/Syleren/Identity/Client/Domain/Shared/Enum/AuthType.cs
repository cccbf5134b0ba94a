/*
 * Three kinds of authentication, where Normal is zero and so the enum's default value.
 */
namespace Syleren.Identity.Client.Domain.Shared.Enum
{
    public enum AuthType
    {
        Normal,
        AuthCenter,
        Security
    }
}
