namespace Weldalio.New
{
    /// <summary>
    /// The forms a V3 reply's data takes, as its "rettype" names them (DataFormatExtension.Formats).
    /// </summary>
    public enum DataFormat
    {
        HqFile,
        HdFile,
        Json,
        Xml,
        Csv,
        Ini
    }

    /// <summary>A reply matched to the request it answers (QuoteSessionV3).</summary>
    public delegate void RespondedEventHandler(RespondedEventArgs e);

    /// <summary>The server took the session's sign-in (QuoteSessionV3.Started).</summary>
    public delegate void StartedEventHandler(StartedEventArgs e);

    /// <summary>A quote server that RafatorCenter may connect to: its address and port as text.</summary>
    public class ServerInformation
    {
        public string Ip { get; set; }

        public string Port { get; set; }
    }
}
