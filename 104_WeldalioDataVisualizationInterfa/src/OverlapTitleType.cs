namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// What happens to the title of an overlapped security.
    /// </summary>
    public enum OverlapTitleType
    {
        Add,
        Remove,
        Update,
        NoticeHide,
        NoticeShow,
    }
}
