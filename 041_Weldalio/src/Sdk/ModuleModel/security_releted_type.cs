namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// How a chart group maps the security it is given before showing it: not at all, to its related
    /// index, to its Hong Kong counterpart, ... The members are the names the chart groups of both
    /// generations use: the spellings of "no relation" share 0, the value an unset
    /// releted_type has; the others follow in the order the files name them.
    /// </summary>
    public enum security_releted_type
    {
        none = 0,
        NONE = none,
        NON = none,
        no_related = none,
        default_type = 1,
        releted_index = 2,
        absolute = 3,
        hongkong = 4,
        china_hk_nearset = 5,
        checkbox_related = 6,
    }
}
