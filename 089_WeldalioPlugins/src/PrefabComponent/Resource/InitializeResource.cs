namespace PrefabComponent.Resource
{
    /// <summary>
    /// The prefab component library's default style dictionaries, which a product merges with its own
    /// at start (Theme.Init). The library's dictionaries were not shipped with this code, so the list
    /// holds none (unshipped resources: Ruling 2's form, no names invented).
    /// </summary>
    public static class InitializeResource
    {
        public static readonly string[] AppDefaultStylePaths = new string[0];
    }
}
