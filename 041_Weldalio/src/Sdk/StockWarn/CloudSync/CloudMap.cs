/*
 * Translates between the cloud DTOs and the SDK's own model, with every method static and no
 * shared state. A Security round-trips through its market's OldID string. Frequency strings parse
 * by enum name or number, falling back to DeleteIfTrigger. Push settings convert both ways between
 * the Status/Type pair and WarnPushSetting. The cloud catalogue flattens into one
 * ConditionDescriptor per condition, with each condition taking its parent type's ClassName, and
 * null type or condition lists are read as empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using WeldalioWarnType = Domain.Shared.Enum.WeldalioWarnPushType; // 1=alert, 2=popup

namespace Weldalio.Sdk.StockWarn.CloudSync
{
    internal static class CloudMap
    {
        // ---------- Security ----------

        public static string MarketCodeOf(Security sec) => sec.Market.Info.OldID.ToString();

        /// <summary>
        /// Inverse of MarketCodeOf: it expects the OldID string that method produces and hands it
        /// to Market.ParseFromOldID.
        /// </summary>
        public static Security ToSecurity(string marketCode, string code)
            => new Security(Market.ParseFromOldID(marketCode), code);

        // ---------- frequency ----------

        public static WarnPushFrequency ToFrequency(string s)
            => System.Enum.TryParse(s, out WarnPushFrequency f) ? f : WarnPushFrequency.DeleteIfTrigger;

        /// Normalizes a time to "yyyy/MM/dd HH:mm:ss"; unparsable input is returned unchanged.
        public static string RegularizeTime(string raw)
        {
            // Parsing uses the invariant culture, so field order follows invariant rules rather
            // than the user's locale. The escaped slashes keep '/' literal whatever the current
            // culture's date separator is, and input without seconds comes out with ":00".
            return System.DateTime.TryParse(raw,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var d)
                    ? d.ToString("yyyy\\/MM\\/dd HH:mm:ss")
                    : raw;
        }

        // ---------- channel triad ----------
        // Status "0" none | "1" + types {} no alert | {1} alert | two types alert-popup | {2} popup

        public static WarnPushSetting ToChannel(WeldalioWarnPushSettingDto weldalio)
        {
            // A null setting, Status or Type gives None before anything else is checked.
            if (weldalio?.Status == null || weldalio.Type == null) return WarnPushSetting.None;
            // Status "0" wins over any Type list, and every other non-null Status is treated like
            // "1".
            if (weldalio.Status == "0") return WarnPushSetting.NoPush;
            // An active status with an empty Type list means a push with no alert channel.
            if (weldalio.Type.Count == 0) return WarnPushSetting.PushWithoutAlert;
            // Any list of two or more entries maps here whatever it holds, so a list with Alert
            // twice also gives PopupAndAlarm.
            if (weldalio.Type.Count >= 2) return WarnPushSetting.PopupAndAlarm;
            // With exactly one entry, Alert gives Alarm and anything else gives Popup; for example
            // Status "1" with {Popup} returns Popup.
            return weldalio.Type.Contains(WeldalioWarnType.Alert) ? WarnPushSetting.Alarm : WarnPushSetting.Popup;
        }

        public static WeldalioWarnPushSettingDto ToWeldalioSetting(WarnPushSetting channel)
        {
            // Each case builds the Status/Type pair that ToChannel maps back to the same value, so
            // the five named channels round-trip.
            switch (channel)
            {
                case WarnPushSetting.NoPush:
                    return new WeldalioWarnPushSettingDto { Status = "0", Type = new List<WeldalioWarnType>() };
                case WarnPushSetting.PushWithoutAlert:
                    return new WeldalioWarnPushSettingDto { Status = "1", Type = new List<WeldalioWarnType>() };
                case WarnPushSetting.Alarm:
                    return new WeldalioWarnPushSettingDto { Status = "1", Type = new List<WeldalioWarnType> { WeldalioWarnType.Alert } };
                case WarnPushSetting.PopupAndAlarm:
                    return new WeldalioWarnPushSettingDto { Status = "1", Type = new List<WeldalioWarnType> { WeldalioWarnType.Popup, WeldalioWarnType.Alert } };
                // None and any unlisted value also reach this branch and are written as Popup, so
                // None does not survive a round trip through ToChannel.
                default: // Popup
                    return new WeldalioWarnPushSettingDto { Status = "1", Type = new List<WeldalioWarnType> { WeldalioWarnType.Popup } };
            }
        }

        // ---------- catalogue ----------

        public static IReadOnlyList<ConditionDescriptor> ToDescriptors(IEnumerable<WarnTypeDto> types)
            => (types ?? Enumerable.Empty<WarnTypeDto>()).SelectMany(t =>
                (t.Conds ?? Enumerable.Empty<WarnCondDto>()).Select(c => new ConditionDescriptor
                {
                    Key = c.Id.ToString(),
                    DisplayText = c.CondText,
                    Category = c.ClassId,
                    CategoryName = t.ClassName,
                    InputKind = c.CondType,
                    Unit = c.CondUnit,
                    ValueType = c.CondValueType,
                    MultiOptions = c.CondType == 4 && !string.IsNullOrEmpty(c.CondMultiInput)
                        ? SafeList(c.CondMultiInput) : null,
                    IsRemote = true,
                })).ToList();

        /// <summary>
        /// A CondMultiInput that is not a JSON string array gives an empty list instead of
        /// throwing, so one bad condition cannot abort the whole ToDescriptors projection.
        /// Conditions without multi-input get null instead of this empty list.
        /// </summary>
        private static IReadOnlyList<string> SafeList(string json)
        {
            try { return JsonSerializer.Deserialize<List<string>>(json); }
            catch { return System.Array.Empty<string>(); }
        }
    }
}
