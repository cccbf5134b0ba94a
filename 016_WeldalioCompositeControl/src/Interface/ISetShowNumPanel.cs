namespace Weldalio.Interface
{
    /// <summary>
    /// A marking menu whose number-flag panel can be hidden.
    /// </summary>
    public interface ISetShowNumPanel
    {
        bool IsShowNumPanel { get; set; }
    }
}
