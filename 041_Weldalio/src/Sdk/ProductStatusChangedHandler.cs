/*
 * Event signature carrying ProductStatusChangedEventArgs when a product status changes.
 */
namespace Weldalio.Sdk
{
    public delegate void ProductStatusChangedHandler(object sender, ProductStatusChangedEventArgs e);
}
