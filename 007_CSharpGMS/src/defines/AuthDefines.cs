/*
 * Declares an empty internal class, AuthDefines.
 */
namespace CSharpGMS.defines;

internal class AuthDefines
{
}
