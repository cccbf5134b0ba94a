using System.Threading;
using Weldalio.Core.Interfaces.Auth;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The old SDK's entry to the data services: DataService.Current.Provider sends the
    /// request/subscription args and tracks them, selfstock is the user's self-stock list and
    /// auth_info the signed-in user. Made on first use; the self-stock list posts its UI notices
    /// to the synchronization context of that moment (the UI thread in the program).
    /// </summary>
    public class DataService
    {
        static DataService _current;

        static readonly object _current_lock = new object();

        public static DataService Current
        {
            get
            {
                lock (_current_lock)
                {
                    return _current ?? (_current = new DataService(SynchronizationContext.Current));
                }
            }
        }

        DataService(SynchronizationContext ui_context)
        {
            selfstock = new SelfStock(ui_context);
            Provider = new ServiceProvider(this);
        }

        public ServiceProvider Provider { get; }

        public SelfStock selfstock { get; }

        public AuthInfo auth_info { get; } = new AuthInfo();

        /// <summary>
        /// The service of the type that the program registered (Jalsavan.Sdk.AppService); null
        /// when none is registered.
        /// </summary>
        public T FindService<T>() where T : class
        {
            return Jalsavan.Sdk.AppService.GetService<T>();
        }

        /// <summary>
        /// A market's (re)initialisation: the same notice as Jalsavan.Sdk.DataService.MarketChanged.
        /// </summary>
        public static event MarketChangedEventHandler MarketChanged
        {
            add { Jalsavan.Sdk.DataService.MarketChanged += value; }
            remove { Jalsavan.Sdk.DataService.MarketChanged -= value; }
        }
    }

    /// <summary>
    /// The signed-in user as the old SDK reads it, from the current login token
    /// (NewProtocol.CurrentToken); empty values and no permission before a login.
    /// </summary>
    public class AuthInfo
    {
        static IAuthToken Token => NewProtocol.CurrentToken;

        public string UserID => Token?.Info?.UserID;

        public string UserAccount => Token?.Info?.Account;

        public string UserName => Token?.Info?.Account;

        public PassportValues Passport => new PassportValues(Token?.AuthPassport);

        public bool IsServicePermission(int permission_id, int sub_function_id)
        {
            return Token?.AuthPassport?.HasPermission(permission_id, sub_function_id) ?? false;
        }
    }

    /// <summary>
    /// The values of the signed-in user's passport.
    /// </summary>
    public class PassportValues
    {
        readonly IAuthPassport _passport;

        public PassportValues(IAuthPassport passport)
        {
            _passport = passport;
        }

        /// <summary>The passport's value under the key; empty when it has none.</summary>
        public string ValueOf(string key)
        {
            string value = null;
            _passport?.PassportValueDictionary?.TryGetValue(key, out value);
            return value ?? string.Empty;
        }

        /// <summary>The passport packed in base 64, as the login packets carry it.</summary>
        public string Base64Pack => _passport?.MakePassport64Value() ?? string.Empty;
    }
}
