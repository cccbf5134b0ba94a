namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget with a second link group: the securities it casts also reach the widgets of
    /// that group, beside those of its own.
    /// </summary>
    public interface ISecondCastGroup
    {
        WidgetGroup SecondCastGroup { get; set; }
    }
}
