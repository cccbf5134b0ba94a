/*
 * Sort or select mode, with Sort at zero and therefore the default.
 */
namespace Weldalio.Core.Protocols
{
    public enum OrderSortType
    {
        Sort = 0,
        Select = 1,
    }
}
