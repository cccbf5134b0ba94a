namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The string form of <see cref="Weldalio.Core.DataServerGroup.DNSResolver"/>, as the browser
    /// resolves the address it is given before loading it.
    /// </summary>
    public static class DNSResolverExtension
    {
        public static string DNSResolver(this string hostOrUrl)
        {
            return Weldalio.Core.DataServerGroup.DNSResolver(hostOrUrl);
        }
    }
}
