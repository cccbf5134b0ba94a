namespace Weldalio.Sdk.MultiScreen
{
    /// <summary>
    /// The futures pages' layout store of one LayoutWindow: the window names the folder it keeps
    /// under, as for its other multi-screen configs.
    /// </summary>
    public class FuturePageLayoutManager : IMSConfig
    {
        public string ConfigDirectoryName { get; set; }
    }
}
