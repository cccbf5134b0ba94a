/*
 * Validates a JSON message whose payload object must hold exactly a version equal to 1 and an
 * action from a fixed set of names, and hands back that action on success.
 */
using System;
using System.Text.Json;

namespace Weldalio.Sdk.ModuleModel;

internal static class PersonalCenterActionProtocol
{
    internal static bool TryParse(JsonElement root, out string action)
    {
        // On a false return, action can still hold the string read before a later property caused
        // the rejection.
        action = null;

        if (root.ValueKind != JsonValueKind.Object ||
            !root.TryGetProperty("payload", out var payload) ||
            payload.ValueKind != JsonValueKind.Object)
        {
            return false;
        }

        var hasVersion = false;
        var hasAction = false;
        foreach (var property in payload.EnumerateObject())
        {
            switch (property.Name)
            {
                case "version":
                    // The version is compared as a decimal, so 1, 1.0 and 1e0 pass, while 2, "1"
                    // or a repeated version key fail.
                    if (hasVersion ||
                        property.Value.ValueKind != JsonValueKind.Number ||
                        !property.Value.TryGetDecimal(out var version) ||
                        version != 1m)
                    {
                        return false;
                    }
                    hasVersion = true;
                    break;
                case "action":
                    if (hasAction ||
                        property.Value.ValueKind != JsonValueKind.String)
                    {
                        return false;
                    }
                    hasAction = true;
                    action = property.Value.GetString();
                    break;
                default:
                    // Any other key rejects the whole payload, including a differently cased one.
                    return false;
            }
        }

        // Example: {"payload":{"version":1,"action":"exit"}} returns true with action "exit".
        return hasVersion &&
               hasAction &&
               action is "level2" or "redeem" or "messages" or "checkUpdate" or "rollback" or
                         "switchAccount" or "exit" or "skinWhite" or "skinClassic" or
                         "skinGrey" or "skinDeepBlue";
    }
}
