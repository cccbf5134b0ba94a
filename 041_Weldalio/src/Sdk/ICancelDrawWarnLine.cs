namespace Weldalio.Sdk
{
    /// <summary>
    /// A chart group that leaves the drawing state as the keyboard's cancel-drawing key does:
    /// true when a drawing tool was active and the pointer is back.
    /// </summary>
    public interface ICancelDrawWarnLine
    {
        bool CancelDrawWarnLine();
    }
}
