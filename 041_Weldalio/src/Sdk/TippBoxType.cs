namespace Weldalio.Sdk
{
    /// <summary>A dialog TippBox stays until it is clicked.</summary>
    public enum TippBoxType
    {
        Dialog,
    }
}
