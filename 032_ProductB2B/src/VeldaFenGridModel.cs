/*
 * Adds no members of its own; the base grid plugin sets the trade flags it inherits.
 */
namespace Product.B2B
{
    internal class VeldaFenGridModel : SubscribableTradeModel
    { }
}
