/*
 * Static holder for the shared context, set through Initialize and read through WeldalioContext.
 */
namespace Weldalio.NanoApps;

using Weldalio.Context;

public static class NanoContextHelper
{
    public static IWeldalioContext WeldalioContext { get; private set; }

    public static void Initialize(IWeldalioContext weldalioContext)
    {
        WeldalioContext = weldalioContext;
    }
}
