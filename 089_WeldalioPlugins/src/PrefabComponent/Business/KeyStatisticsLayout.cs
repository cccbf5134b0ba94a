namespace PrefabComponent.Business
{
    /// <summary>
    /// The size and side of a key statistics board's layout.
    /// </summary>
    public enum TypeSizes
    {
        MaxRight = 1,
        Medium = 2,
        Small = 3,
    }

    /// <summary>
    /// Whether a board lays its items out in rows or in columns.
    /// </summary>
    public enum DataDirection
    {
        Horizontal = 0,
        Vertical = 1,
    }
}
