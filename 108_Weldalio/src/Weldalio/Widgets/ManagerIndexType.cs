namespace Weldalio.Widgets
{
    /// <summary>
    /// Values start at 1, so the default 0 is none of these.
    /// </summary>
    public enum ManagerIndexType
    {
        myIndex = 1,
        wholeIndex = 2,
        // 063's indicator manager's two other tabs, my creations and the combinations.
        myCreation = 3,
        indexCombination = 4
    }
}
