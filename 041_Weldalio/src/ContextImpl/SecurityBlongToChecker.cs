/*
 * Declares a delegate that takes a security and returns a yes-or-no answer about it.
 */
namespace Weldalio.ContextImpl
{
    public delegate bool SecurityBlongToChecker(Weldalio.Core.Security security);
}
