namespace CSharpGMS;

/// <summary>
/// OnOutput is also called from the native log callback.
/// </summary>
public interface ILoggerHandler
{
    /// <summary>
    /// 输出日志
    /// </summary>
    void OnOutput(string logContent);

    /// <summary>
    /// 日志等级
    /// </summary>
    GmsLoggerLevel Level { get; set; }
}
