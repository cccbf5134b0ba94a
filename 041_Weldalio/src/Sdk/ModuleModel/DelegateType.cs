namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The int argument tells the handler which type collapsed.
    /// </summary>
    public delegate void AiSimilartyCollapsedDelegate(int type);

    /// <summary>
    /// true when the window should close.
    /// </summary>
    public delegate void CloseWindowHandle(bool IsClose);

    public delegate void ComboxInitFinishedDelegate();

    public delegate void GetSecurityNameHandle(string securityName);

    /// <summary>
    /// Reports the scroll position and the total size of the content.
    /// </summary>
    public delegate void GridVScrollChanged(int position, int total_size);
}
