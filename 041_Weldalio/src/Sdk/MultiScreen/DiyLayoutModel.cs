namespace Weldalio.Sdk.MultiScreen
{
    /// <summary>
    /// One entry of a window's list of custom layouts (LayoutInfo/LayoutInfo.json): the layout's
    /// name, which is also the name of the file that holds the layout (Name + ".json").
    /// </summary>
    public class DiyLayoutModel
    {
        public string Name { get; set; }
    }
}
