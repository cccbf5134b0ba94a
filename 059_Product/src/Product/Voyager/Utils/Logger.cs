using Weldalio.Measurablity;

namespace Product.Voyager.Utils
{
    /// <summary>
    /// The log of the shared libraries (ToolSet.Current.Logger), which Voyager writes to the client's log.
    /// </summary>
    class Logger : ILogger
    {
        public void Debug(string content) => Weldalio.Core.Protocols.Logger.Debug(content);

        public void Prompt(string content) => Weldalio.Core.Protocols.Logger.Prompt(content);

        public void Info(string content) => Weldalio.Core.Protocols.Logger.Info(content);

        public void Warning(string content) => Weldalio.Core.Protocols.Logger.Warning(content);

        public void Error(string content) => Weldalio.Core.Protocols.Logger.Error(content);

        public void Fatal(string content) => Weldalio.Core.Protocols.Logger.Error(content);
    }
}
