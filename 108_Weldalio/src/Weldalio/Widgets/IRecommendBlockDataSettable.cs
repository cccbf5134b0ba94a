namespace Weldalio.Widgets
{
    /// <summary>
    /// A child of the recommendation result page that shows the block the page hands it.
    /// </summary>
    public interface IRecommendBlockDataSettable
    {
        RecommendBlockData RecommendBlockData { set; }
    }
}
