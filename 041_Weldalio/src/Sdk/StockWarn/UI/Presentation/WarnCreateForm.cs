/*
 * Validates the condition rows of the create/edit header and turns the checked ones into a
 * WarnRuleDraft, or returns the first failing error code. Callers read the rows into
 * ConditionInput, call BuildLocal or BuildRemote depending on where the rule will live, and then
 * check Ok. Both paths test in the same order: security, then at least one checked row, then
 * non-empty values. A local draft carries a trigger mode; a remote draft carries a push frequency
 * and may expand multi-select rows.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.UI.Presentation;

/// <summary>The create/edit condition header's live inputs — one view per
/// currently-visible predefined condition row, read into plain data off the UI.</summary>
public sealed class ConditionInput
{
    public string Key { get; set; }

    public bool Checked { get; set; }

    /// <summary>
    /// When true, a checked row with a blank or whitespace Value fails with CheckedButEmpty.
    /// </summary>
    public bool NeedsValue { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// Only affects BuildRemote, where the value is rewritten as whole-number text.
    /// </summary>
    public bool IsLong { get; set; }

    public bool IsMultiSelect { get; set; }

    /// <summary>
    /// Starts empty rather than null; BuildRemote emits one condition per entry for multi-select
    /// rows.
    /// </summary>
    public IReadOnlyList<string> MultiValues { get; set; } = new List<string>();
}

public sealed class CreateFormResult
{
    public CreateFormError Error { get; set; }

    public WarnRuleDraft Draft { get; set; }

    /// <summary>
    /// Draft is null whenever this is false.
    /// </summary>
    public bool Ok => Error == CreateFormError.None;

    public static CreateFormResult Fail(CreateFormError e) => new CreateFormResult { Error = e };

    public static CreateFormResult Pass(WarnRuleDraft d) =>
        new CreateFormResult { Error = CreateFormError.None, Draft = d };
}

/// <summary>Pure validation + <see cref="WarnRuleDraft"/> assembly for the condition
/// create/edit UI. BuildLocal applies the continuous-monitor bit to the trigger mode;
/// BuildRemote expands multi-selections and allows only a single condition in edit mode.</summary>
public static class WarnCreateForm
{
    /// <summary>
    /// The trigger-mode bit that marks continuous monitoring; every other bit of the base mode is
    /// preserved.
    /// </summary>
    private const int ContinuousMonitBit = 0x08;

    public static CreateFormResult BuildLocal(Security security, IReadOnlyList<ConditionInput> inputs, int baseTriggerMode, bool continuous)
    {
        if (Security.IsNullOrBad(security))
        {
            return CreateFormResult.Fail(CreateFormError.NoSecurity);
        }

        var checkedInputs = inputs.Where(i => i.Checked).ToList();
        if (checkedInputs.Count == 0)
        {
            return CreateFormResult.Fail(CreateFormError.NoneChecked);
        }

        if (checkedInputs.Any(i => i.NeedsValue && string.IsNullOrWhiteSpace(i.Value)))
        {
            return CreateFormResult.Fail(CreateFormError.CheckedButEmpty);
        }

        // For example, a base of 0x03 with continuous set gives 0x0B, and a base of 0x0B with it
        // cleared gives 0x03.
        var mode = continuous
            ? baseTriggerMode | ContinuousMonitBit
            : baseTriggerMode & ~ContinuousMonitBit;

        // One condition per checked row, with a null value turned into empty text; MultiValues and
        // IsLong are ignored on this path.
        var conditions = checkedInputs
            .Select(i => new ConditionDraft(i.Key, i.Value ?? string.Empty))
            .ToList();
        return CreateFormResult.Pass(new WarnRuleDraft
        {
            Security = security,
            Conditions = conditions,
            TriggerMode = mode,
            Source = WarnSource.Local,
        });
    }

    public static CreateFormResult BuildRemote(Security security, IReadOnlyList<ConditionInput> inputs, WarnPushFrequency frequency, bool isEditMode)
    {
        if (Security.IsNullOrBad(security))
        {
            return CreateFormResult.Fail(CreateFormError.NoSecurity);
        }

        var checkedInputs = inputs.Where(i => i.Checked).ToList();
        if (checkedInputs.Count == 0)
        {
            // Separates "nothing checked, though the user typed or picked something" from a wholly
            // empty form, so each can be reported differently.
            bool anyInput = inputs.Any(HasAnyInput);
            return CreateFormResult.Fail(anyInput ? CreateFormError.RemoteNoneCheckedButHasInputs : CreateFormError.NoneChecked);
        }

        // A checked multi-select row also needs at least one chosen option.
        if (checkedInputs.Any(i => i.NeedsValue && string.IsNullOrWhiteSpace(i.Value))
            || checkedInputs.Any(i => i.IsMultiSelect && (i.MultiValues == null || i.MultiValues.Count == 0)))
        {
            return CreateFormResult.Fail(CreateFormError.CheckedButEmpty);
        }

        var conditions = new List<ConditionDraft>();
        foreach (var input in checkedInputs)
        {
            if (input.IsMultiSelect)
            {
                // A row with key k and options x and y yields two conditions, (k, x) and (k, y).
                foreach (var v in input.MultiValues)
                {
                    conditions.Add(new ConditionDraft(input.Key, v));
                }
            }
            else
            {
                conditions.Add(new ConditionDraft(input.Key, NormalizeValue(input.Value, input.IsLong)));
            }
        }

        // Counted after expansion, so even a single multi-select row with two options is rejected
        // in edit mode.
        if (isEditMode && conditions.Count > 1)
        {
            return CreateFormResult.Fail(CreateFormError.MultiConditionInEdit);
        }

        return CreateFormResult.Pass(new WarnRuleDraft
        {
            Security = security,
            Conditions = conditions,
            Frequency = frequency,
            Source = WarnSource.Remote,
        });
    }

    private static bool HasAnyInput(ConditionInput i) =>
        !string.IsNullOrWhiteSpace(i.Value) || (i.MultiValues != null && i.MultiValues.Count > 0);

    /// <summary>
    /// Values that are not long, or are blank, are returned as they are (null becomes empty). A
    /// long value is parsed with the invariant culture and printed without decimals, so "12.6"
    /// becomes "13". Text that does not parse is kept unchanged.
    /// </summary>
    private static string NormalizeValue(string value, bool isLong)
    {
        if (!isLong || string.IsNullOrWhiteSpace(value))
        {
            return value ?? string.Empty;
        }

        return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var number)
            ? number.ToString("F0", CultureInfo.InvariantCulture)
            : value;
    }
}
