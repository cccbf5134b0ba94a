namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// The size a plug-in asks for when it is first shown (floating windows add their caption).
    /// </summary>
    public class PluginSize
    {
        public PluginSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }
}
