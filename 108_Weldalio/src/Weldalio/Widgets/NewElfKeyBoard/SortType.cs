namespace Weldalio.Widgets.NewElfKeyBoard
{
    /// <summary>
    /// How ResponseDataModelExtension.GetOrderT orders a pool's results: by code, by name or by
    /// update time.
    /// </summary>
    public enum SortType
    {
        code,
        name,
        updatetime
    }
}
