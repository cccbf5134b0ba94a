/*
 * Groups string constants used as transparent route names, each a fixed lowercase identifier.
 */
namespace Weldalio.Core.Protocols
{
    public class TransparentRoute
    {        
        public const string Datacache = "unified_datacache";

        public const string UnifiedAuth = "unified_auth";

        public const string Search = "weldalio_search";

        public const string Block = "weldalio_block";

        public const string RealOrder = "weldalio_realorder";
        
    }
}
