namespace DNSResolve
{
    /// <summary>A failed or slow resolution of one name, as the resolver reports it to the log service.</summary>
    public class ErrorMessage
    {
        /// <summary>How the name was resolved (the resolver's way, by name).</summary>
        public string Type { get; set; }

        /// <summary>How long the resolution took, in milliseconds.</summary>
        public long ResolveDomainTime { get; set; }

        public string Domain { get; set; }

        /// <summary>The resolver's function that failed.</summary>
        public string FuncName { get; set; }

        public string Message { get; set; }

        /// <summary>The resolution's status code.</summary>
        public int DnsResolveStatus { get; set; }
    }

    /// <summary>Takes the resolver's error reports (the product's APM log service implements it).</summary>
    public interface IDnsElkHandler
    {
        void PostToElk(ErrorMessage errorMessage);
    }
}
