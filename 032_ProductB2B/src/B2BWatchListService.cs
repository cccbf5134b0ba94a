using System.Threading.Tasks;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The watch list's service of the signed-in user (<see cref="B2BProduct.B2BWatchListService"/>), told when the
    /// fund account (the product's sign-in) or the watch-list account (the service number) logs in. In the editions
    /// whose watch list goes by service number it keeps the service-number login of this program
    /// (<see cref="ServiceNumberCenter.Current"/>) and, once both accounts are in, binds the service number to the
    /// fund account.
    /// </summary>
    public class B2BWatchListService
    {
        public async Task OnFinanceAccountOrWatchListAccountLogInAsync()
        {
            if (B2BProduct.Config?.WatchListVersion != WatchListVersion.V2ServiceNumber)
                return;
            var token = NewProtocol.CurrentToken;
            if (ServiceNumberCenter.Current == null)
                ServiceNumberCenter.Current = new ServiceNumberCenter(new WatchListUserInfo { Accout = token?.UserId });
            if (token == null || token.IsGuest || !ServiceNumberCenter.Current.IsLogined)
                return;
            await TransportProtocol.BindCustomeNumberAsync(token.UserId);
        }
    }
}
