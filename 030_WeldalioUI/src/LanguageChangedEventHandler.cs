namespace Weldalio.UI
{
    /// <summary>
    /// 语言文件变更事件处理委托
    /// </summary>
    /// <param name="lang_id"></param>
    public delegate void LanguageChangedEventHandler(string lang_id);
}
