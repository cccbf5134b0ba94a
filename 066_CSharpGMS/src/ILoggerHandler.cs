/*
 * Declares a log sink made of a method that outputs a string and a read-write GmsLoggerLevel.
 */
namespace CSharpGMS {
    public interface ILoggerHandler
    {
        void OnOutput(string logContent);
        GmsLoggerLevel Level { get; set; }
    }
}
