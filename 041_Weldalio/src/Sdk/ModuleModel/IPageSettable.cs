namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A page host that shows one of its pages by name (the title bar and the main widget set it
    /// when a page is chosen).
    /// </summary>
    public interface IPageSettable
    {
        string PageName { get; set; }
    }
}
