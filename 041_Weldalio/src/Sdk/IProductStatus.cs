/*
 * Exposes a product status string that implementers can read and replace.
 */
namespace Weldalio.Sdk
{
    public interface IProductStatus
    {
        string ProductsStatus { get; set; }
    }
}
