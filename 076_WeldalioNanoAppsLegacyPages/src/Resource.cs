namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The pack URI of a file that the pages' assembly (<c>Weldalio</c>) carries as a resource, which the
    /// favourites page's help icon names (<c>Resource.pack("DragTabResource/tip.png")</c>).
    /// </summary>
    internal static class Resource
    {
        public static string pack(string path) => "pack://application:,,,/Weldalio;component/" + path.TrimStart('/');
    }
}
