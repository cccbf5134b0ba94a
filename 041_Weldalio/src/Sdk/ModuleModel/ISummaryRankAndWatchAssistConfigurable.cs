namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A rank or watch-assist list that a page shapes when it places it: the sort direction,
    /// the set-up drop-down and the highlighted border.
    /// </summary>
    public interface ISummaryRankAndWatchAssistConfigurable
    {
        bool is_descending { set; }

        bool is_show_set_combobox { set; }

        bool set_border_thickness { set; }
    }
}
