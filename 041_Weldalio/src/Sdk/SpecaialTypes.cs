namespace Weldalio.Sdk
{
    /// <summary>
    /// Selection behaviour for an item: no selection control, single choice (radio) or multiple
    /// choice (check).
    /// </summary>
    public enum SpecaialTypes
    {
        Normal = 0,
        Radio = 1,
        Check = 2,
    }
}
