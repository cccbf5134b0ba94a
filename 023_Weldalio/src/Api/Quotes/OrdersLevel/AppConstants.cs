/*
 * Holds one static application identifier string for the quotes API layer.
 */
namespace Api.Quotes.OrdersLevel;

internal class AppConstants
{
    public static readonly string ConfigValue = "QUOTES.API";
}
