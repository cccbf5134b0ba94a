namespace Weldalio.Sdk.StockWarn.Storage
{
    /// <summary>The three text files of the local warnings; a missing file reads as an empty string.</summary>
    public interface IWarnFiles
    {
        string ReadRules();
        void WriteRules(string content);

        string ReadResults();
        void WriteResults(string content);

        string ReadReadStatus();
        void WriteReadStatus(string content);
    }
}
