namespace Weldalio.Widgets
{
    /// <summary>
    /// A change to one label group of the investment-image editor: the group and the label text the
    /// group now holds (a non-empty string), or other data when the group's label was removed.
    /// </summary>
    public delegate void PushHandler(RuleGroupData tag, object data);
}
