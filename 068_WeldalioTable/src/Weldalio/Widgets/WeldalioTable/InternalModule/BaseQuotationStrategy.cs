/*
 * Internal class with only an empty parameterless constructor and no other members.
 */
namespace Weldalio.Widgets.WeldalioTable.InternalModule
{
    internal class BaseQuotationStrategy
    {
        public BaseQuotationStrategy()
        {

        }
    }
}
