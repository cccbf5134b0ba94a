namespace Weldalio.Interface
{
    /// <summary>
    /// The link groups of a custom (DIY) page's widgets: a widget follows the securities of its
    /// group; the flexible group's widgets follow every group.
    /// </summary>
    public static class DiyGroup
    {
        /// <summary>The flexible group's name (the group picker's "灵活组").</summary>
        public const string FlexibleGroup = "灵活";

        public static bool IsFlexibleGroup(string groupName)
        {
            return groupName == FlexibleGroup;
        }

        /// <summary>A widget in no group.</summary>
        public static bool IsEmptyGroup(string groupName)
        {
            return string.IsNullOrEmpty(groupName);
        }
    }
}
