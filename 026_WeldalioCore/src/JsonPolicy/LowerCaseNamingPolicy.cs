/*
 * Lower-cases each property name for System.Text.Json using current-culture rules.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Core.JsonPolicy
{
    public class LowerCaseNamingPolicy : JsonNamingPolicy
    {
        public override string ConvertName(string name) => name.ToLower();
    }
}
