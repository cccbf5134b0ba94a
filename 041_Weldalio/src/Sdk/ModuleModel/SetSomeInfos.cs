namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A parent widget that shows one of several info panels beside its list, chosen by one of the
    /// <see cref="InfosNames"/> (031's new-share page sets it as the user moves between its two lists).
    /// </summary>
    public interface SetSomeInfos
    {
        string InfosName { set; }
    }
}
