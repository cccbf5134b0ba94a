namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 语言管理
    /// </summary>
    public interface ILanguageManager : IWeldalioInterface
    {
        /// <summary>
        /// 当前加载语言
        /// </summary>
        string LanguageId
        {
            get;
            set;
        }

        /// <summary>
        /// 应用的基础字体大小
        /// </summary>
        string BaseFontSize 
        {
            // Kept as a string, so callers must parse it before any numeric use.
            get;
            set;        
        }

        /// <summary>
        /// 字体权重
        /// </summary>
        string FontWeight
        {
            // Also a string; convert it before assigning it to a WPF FontWeight.
            get;
            set;
        }
    }
}
