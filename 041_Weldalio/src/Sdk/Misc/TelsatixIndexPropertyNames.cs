/*
 * Holds a shared property-name constant for telsatix index records.
 */
namespace Weldalio.Sdk.Misc;
public class TelsatixIndexPropertyNames
{
    public static readonly string TelsatixId = "telsatix_id";
}
