namespace Weldalio.Widgets
{
    /// <summary>
    /// One item of a Navigations group: the group builds its block and checks or unchecks it.
    /// </summary>
    public interface INav
    {
        bool IsChecked { get; set; }

        BorderContent MakeNavBlock(Navigations parent);
    }
}
