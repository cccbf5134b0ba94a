/*
 * Exposes one shared IBusinessServices instance through a settable static property.
 */
namespace Weldalio.Business
{
    public static class BusinessServices
    {
        public static IBusinessServices Services { get; set; }
    }
}
