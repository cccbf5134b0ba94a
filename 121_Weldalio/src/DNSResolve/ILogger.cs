namespace DNSResolve
{
    /// <summary>
    /// Where the name resolver writes its log lines (121's DNSLog passes them to the program's
    /// Logger).
    /// </summary>
    public interface ILogger
    {
        void WriteError(string log);

        void WriteInfo(string log);

        void WriteWarn(string log);
    }
}
