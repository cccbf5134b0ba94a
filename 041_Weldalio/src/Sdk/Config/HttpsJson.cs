/*
 * Holds an HTTPS switch, on by default, and a list of domain filter strings.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk.Config
{
    public class HttpsJson
    {
        public bool UseHttps { get; set; } = true;
        public List<string> DomainFilter { get; set; }
    }
}
