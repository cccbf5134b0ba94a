namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget with a chart canvas that a page can hide or give a height (the capital-flow
    /// widgets; YesterdayUpperPage does both for its capital-flow plug-in).
    /// </summary>
    public interface IShowArtCanvas
    {
        bool isShowArtCanvas { get; set; }

        void SetArtCanvasHeight(double Height);
    }
}
