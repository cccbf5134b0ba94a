namespace Weldalio.LayoutManager.Model
{
    /// <summary>
    /// How a docking layout shows its items: Default and BlankModel items cannot be floated or
    /// removed; ReadOnly and Play pages are not edited.
    /// </summary>
    public enum DisplayModel
    {
        Default = 0,
        Normal,
        Docking,
        BlankModel,
        Auto,
        ReadOnly,
        Play,
    }
}
