namespace PrefabComponent.Resource
{
    /// <summary>
    /// The prefab component library's default style dictionaries, which a product merges with its own
    /// at start (Theme.Init). The list holds none of the library's own
    /// dictionaries.
    /// </summary>
    public static class InitializeResource
    {
        public static readonly string[] AppDefaultStylePaths = new string[0];
    }
}
