/*
 * An enum with two options, Original and TrimSpace.
 */
using Newtonsoft.Json.Linq;

namespace Weldalio.Core.Helpers
{
    public enum ParseIniFlag
    {
        Original,
        TrimSpace
    }   
    
}
