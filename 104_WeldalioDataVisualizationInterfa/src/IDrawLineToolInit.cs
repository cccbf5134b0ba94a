namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The line-drawing tool module's entry (its static Instance, read by DrawlineSDKHelper): it
    /// takes the host's tool object and the product's name and version.
    /// </summary>
    public interface IDrawLineToolInit
    {
        void InitDrawLineTool(IDrawLineTool drawLineTool);

        void SetProductInfo(string productName, string version);
    }
}
