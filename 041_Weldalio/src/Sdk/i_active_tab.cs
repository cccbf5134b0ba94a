namespace Weldalio.Sdk
{
    /// <summary>
    /// A tabbed control whose tab is selected by its header text.
    /// </summary>
    public interface i_active_tab
    {
        string active_tabname { set; }
    }
}
