namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A settings widget with unsaved edits (the block manager): when its dialog is closed
    /// without saving, the owner asks it whether to save them.
    /// </summary>
    public interface ISaveSetAble
    {
        void QuetionSave();
    }
}
