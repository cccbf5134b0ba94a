/*
 * Stores the host context; ApmCenter resolves from it per read, else null.
 */
using Weldalio.Context;

namespace WelmeVan
{
   static class WeldalioContexHelper
    {
        internal static IWeldalioContext WeldalioConext { get; set; }
        internal static IApmCenter ApmCenter => WeldalioConext?.GetInterface<IApmCenter>();
    }
}
