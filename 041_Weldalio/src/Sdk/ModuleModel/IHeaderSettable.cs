namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget whose own header a host can hide (108's DIY brief board hides the futures-position view's header
    /// inside its frame).
    /// </summary>
    public interface IHeaderSettable
    {
        bool HeaderVisiable { set; }
    }
}
