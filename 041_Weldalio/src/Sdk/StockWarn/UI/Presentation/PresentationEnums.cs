namespace Weldalio.Sdk.StockWarn.UI.Presentation
{
    /// <summary>The bell icon drawn.</summary>
    public enum BellGlyph
    {
        None,
        Enabled,
        Disabled,
    }

    /// <summary>What a bell shows for a security without rules.</summary>
    public enum BellMode
    {
        /// <summary>The disabled icon, steadily.</summary>
        Default,
        /// <summary>Nothing: the bell collapses.</summary>
        HideWhenNone,
    }

    /// <summary>How a condition row takes its value.</summary>
    public enum ConditionInputKind
    {
        None,
        SingleValue,
        MultiSelect,
    }

    /// <summary>Why the create form could not make a draft.</summary>
    public enum CreateFormError
    {
        None,
        NoSecurity,
        NoneChecked,
        CheckedButEmpty,
        FilledButUnchecked,
        MultiConditionInEdit,
        RemoteNoneCheckedButHasInputs,
    }
}
