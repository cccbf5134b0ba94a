/*
 * Declares the sender-and-args delegate for account-changed notifications.
 */
using Weldalio.Sdk;
namespace Product.B2B
{
    public delegate void AccountChangedEventHandler(object sender, AccountChangedEventArgs e);
}
