namespace Weldalio.Widgets
{
    /// <summary>
    /// The data a drawing tool makes a graphic from (Tool.Add_Griphics); each tool takes its own kind.
    /// </summary>
    public abstract class basic_drawing_data { }
}
