namespace Weldalio.Widgets.Templates
{
    /// <summary>
    /// A chart layout with a header showing its series' values (the data-header pipelines fill it).
    /// </summary>
    public interface IDataHeaderTemplate
    {
        DataHeaderTemplate HeaderTemplate { get; set; }
    }
}
