namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A header widget that sits under a page's navigation bar (the security header and brief
    /// widgets declare it). A marker: no caller reads a member of it.
    /// </summary>
    public interface i_get_navi_height
    {
    }
}
