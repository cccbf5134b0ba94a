/*
 * Name and type pair describing one navigation entry.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    internal class NavigationItem
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
