// AriaResourceToString: the security grid's text class for its menu and tip keys ("STR_CLOSE", "STRING_SET_TOP"...).
// It reads the key from the application's string resources, so a key that no loaded resource holds reads empty.
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public static class AriaResourceToString
    {
        /// <summary>The application's string resource of the key; empty when there is none.</summary>
        public static string GetString(string key)
        {
            return key.TryFindAppStringResource();
        }
    }
}
