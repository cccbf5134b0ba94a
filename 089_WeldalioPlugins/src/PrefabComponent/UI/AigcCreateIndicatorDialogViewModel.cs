namespace PrefabComponent.UI
{
    /// <summary>
    /// What the AI page asks to create or edit (041's Util_cef_dispatch.ToolCalls, its only caller): an indicator or a
    /// strategy (in the order the caller names them).
    /// </summary>
    public enum IndicatorType
    {
        Indicator = 0,
        Strategy = 1,
    }

    /// <summary>
    /// The indicator-creation dialog's state, as the page hands it in and reads it back: the kind, the name (the
    /// caller keeps 20 characters) and description (1000), whether it is a creation, and the confirm button's
    /// text key (creation's by default, as the caller gives it for isCreate).
    /// </summary>
    public class AigcCreateIndicatorDialogViewModel
    {
        public IndicatorType Type { get; set; } = IndicatorType.Indicator;

        public string IndicatorName { get; set; }

        public string IndicatorDescription { get; set; }

        public bool IsCreate { get; set; } = true;

        public string ConfirmButtonKey { get; set; } = "BackText.ConfirmCreate";
    }
}
