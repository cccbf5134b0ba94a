/*
 * Presents the general preferences as an anonymous snapshot object and applies a JSON patch to
 * them. Apply first checks every property for its name, value type, duplicates and feature gates.
 * It writes only after that check passes, then saves SystemConfig and LocalSystemConfig and
 * returns a fresh Snapshot. Level2Available gates the level2 preference both in the snapshot and
 * in patch validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Weldalio.Context.Misc;
using Weldalio.Core.Auth.V1;

namespace Weldalio.Sdk.Config;

public static class GeneralPreferencesSettings
{
    /// <summary>
    /// True only for a non-guest token, with at least one down-shift operation switch open, a
    /// Level-2 passport and the feature enabled (default true). The token pattern comes first, so a
    /// null token short-circuits before the later CurrentToken access.
    /// </summary>
    public static bool Level2Available =>
        NewProtocol.CurrentToken is { IsGuest: false } &&
        Controls.Level2DownShiftNotifyBox.DownShiftMarketToOperationDefines.Any(item =>
            OperationSwitches.Instance.IsOpen(item.Value, false)) &&
        NewProtocol.CurrentToken.AuthPassport.IsLevel2() &&
        Helpers.GetSpecialConfig(Functions.EnableDownShift, true);

    public static object Snapshot()
    {
        var baseSet = SystemConfig.Instance.BaseSet;
        // quickHidePrompt is the inverse of BossKeyHideDialog. quickHideKeyRegistered needs the
        // key both enabled and registered. An AutoDownload upgrade type maps to "download-ask" and
        // any other type maps to "notify".
        return new
        {
            autoStart = AutoStartRunApp.IsAutoStart(ProductInfo.Current.ProductName),
            autoStartSupported = true,
            hideToTray = baseSet.MinHide,
            quickHidePrompt = !baseSet.BossKeyConfig.BossKeyHideDialog,
            quickHideKey = baseSet.BossKeyConfig.BossKeyValue,
            quickHideKeyRegistered = baseSet.BossKeyConfig.BossKeyEnable && BossKey.Current.IsRegistered,
            updateMode = UpdaterManager.GetAutoUpgradeType() == AutoUpgradeType.AutoDownload
                ? "download-ask"
                : "notify",
            updateModeSupported = Helpers.GetSpecialConfig(Functions.EnableNewUpdate, true),
            level2 = LocalSystemConfig.Current.LocalBaseSet.UseHSL2PermissionOnThisDevice,
            level2Available = Level2Available
        };
    }

    public static object Apply(JsonElement patch)
    {
        // A non-object patch or an empty object is rejected before anything is read.
        if (patch.ValueKind != JsonValueKind.Object || !patch.EnumerateObject().Any())
            throw new ArgumentException("Invalid preferences patch");

        var seen = new HashSet<string>();
        foreach (var property in patch.EnumerateObject())
        {
            // Duplicate names are rejected, so the later TryGetProperty lookups cannot read a
            // value other than the one that was validated.
            if (!seen.Add(property.Name))
                throw new ArgumentException("Duplicate preference");

            if (property.Name == "updateMode")
            {
                // updateMode must be the string "download-ask" or "notify", and the new-update
                // feature must be enabled.
                if (property.Value.ValueKind == JsonValueKind.String &&
                    (property.Value.GetString() is "download-ask" or "notify") &&
                    Helpers.GetSpecialConfig(Functions.EnableNewUpdate, true))
                {
                    continue;
                }

                throw new ArgumentException("Invalid update policy");
            }

            // These four names accept only JSON true or false. level2 is accepted only while
            // Level2Available holds.
            if (property.Name is "autoStart" or "hideToTray" or "quickHidePrompt" or "level2" &&
                property.Value.ValueKind is JsonValueKind.True or JsonValueKind.False &&
                (property.Name != "level2" || Level2Available))
            {
                continue;
            }

            // Any other name or value type rejects the whole patch, e.g. {"autoStart": 1} or an
            // unknown key.
            throw new ArgumentException("Invalid preference");
        }

        // Auto start is applied first. If it fails, the method throws before any other setting has
        // changed.
        if (patch.TryGetProperty("autoStart", out var autoStart) &&
            !AutoStartRunApp.SetEnabled(autoStart.GetBoolean()))
        {
            throw new InvalidOperationException("Auto start could not be saved");
        }

        if (patch.TryGetProperty("hideToTray", out var hideToTray))
            SystemConfig.Instance.BaseSet.MinHide = hideToTray.GetBoolean();
        // The patch holds the prompt flag, and the config stores the opposite, "hide the dialog".
        if (patch.TryGetProperty("quickHidePrompt", out var quickHidePrompt))
            SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyHideDialog = !quickHidePrompt.GetBoolean();
        if (patch.TryGetProperty("level2", out var level2))
            LocalSystemConfig.Current.LocalBaseSet.UseHSL2PermissionOnThisDevice = level2.GetBoolean();
        if (patch.TryGetProperty("updateMode", out var updateMode))
        {
            var type = updateMode.GetString() == "download-ask"
                ? AutoUpgradeType.AutoDownload
                : AutoUpgradeType.Normal;
            UpdaterManager.SetAutoUpgradeType(type);
            // The type is read back to confirm it was saved. By this point the earlier fields have
            // changed in memory, but neither Save call has run.
            if (UpdaterManager.GetAutoUpgradeType() != type)
                throw new InvalidOperationException("Update policy could not be saved");
        }

        SystemConfig.Instance.Save();
        LocalSystemConfig.Current.Save();
        // Returns the state as read back after saving, not the patch that was sent.
        return Snapshot();
    }
}
