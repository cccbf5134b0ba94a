namespace Weldalio.CompositeControl
{
    /// <summary>What started the formula editor's parse and plot of a script: its test, apply or publish button, or another call.</summary>
    public enum EditorClickFrom
    {
        FromTestBtn,
        FromApplyBtn,
        FromPublishBtn,
        FromOthers,
    }
}
