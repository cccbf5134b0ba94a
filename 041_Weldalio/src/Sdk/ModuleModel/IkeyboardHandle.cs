namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that takes a keyboard-elf pick handed on by its page or side bar (the security the
    /// user typed), as the security lists do.
    /// </summary>
    public interface IkeyboardHandle
    {
        void OnkeyboardHandle(object obj, KeyboardElfResultCastArgs e);
    }
}
