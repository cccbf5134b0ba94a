namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A view that shows the user's notes on its security: the note windows tell every one in the
    /// main window to reload them after a save.
    /// </summary>
    public interface IUpdateNote
    {
        void UpdateNote();
    }
}
