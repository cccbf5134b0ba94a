/*
 * Holds a shared property-name constant for intrade records.
 */
namespace Weldalio.Sdk.Misc;
public class IntradePropertyNames
{
    public static readonly string IntradeId = "intrade_id";
}
