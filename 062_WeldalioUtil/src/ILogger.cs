/*
 * Six logging levels, each taking one message string; an implementation is assigned to
 * ToolSet.Current.Logger.
 */
namespace Weldalio.Util
{
    /// <summary>
    /// 日志工具
    /// </summary>
    public interface ILogger
    {
        void Debug(string content);
        void Prompt(string content);
        void Info(string content);
        void Warning(string content);
        void Error(string content);
        void Fatal(string content);
    }
}
