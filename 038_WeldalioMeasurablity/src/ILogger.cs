/*
 * Declares a logging contract with six severity-named methods, each taking one message string.
 */
namespace Weldalio.Measurablity
{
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
