/*
 * Event signature raised when a notification arrives, carrying NotifyIncomeArgs.
 */
using Weldalio.Context.Misc;
namespace Weldalio.Sdk
{
    public delegate void NotifyIncomeHandler(object sender, NotifyIncomeArgs e);
}
