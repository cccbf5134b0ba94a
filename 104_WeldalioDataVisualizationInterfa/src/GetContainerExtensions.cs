namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The names 063's chart components give a chart's containers.
    /// </summary>
    public static class GetContainerExtensions
    {
        /// <summary>
        /// The canvas a component puts its own controls on: the chart's element mask over the plot area,
        /// where the F10 and courier boxes are put too.
        /// </summary>
        public static IElementMask GetComponentsContainer(this IGetContainer container)
        {
            return container.GetElementMask();
        }
    }
}
