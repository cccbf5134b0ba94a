/*
 * Answers questions about the current user's paid rights. Market-access flags are read live from
 * the current token's passport. The level-2 expiry date and the product rights are fetched over
 * HTTP with the official-site cookie, fetching a cookie first when none is cached. Each level-2
 * caller gets its own DispatcherTimer that refetches the date every interval. Product-right
 * listeners share one timer, started when the first handler is added, whose interval shortens to
 * two hours when any right is close to running out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Util;
using System.Windows.Threading;
using Weldalio.Sdk;
using System.Net.Http;

using Weldalio.Core.Auth.V1;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// Plain holder for the expiry date and remaining days returned by
    /// GetLevel2RightExpirationDate.
    /// </summary>
    class RightDate : IRightDate
    {
        public DateTime ExpirationDate { get; set; }

        public double LeftDays { get; set; }
    }

    /// <summary>
    /// One entry of the product-right dictionary, keyed by Id.
    /// </summary>
    class ProductRightDate : IProductRight
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime ExpirationDate { get; set; }

        public double LeftDays { get; set; }
    }

    class RightCenter : Singleton<RightCenter>, Weldalio.Context.IRightCenter
    {
        /// <summary>
        /// Backing delegate for ProductRightUpdated. GetAllProductRight invokes it after each reply
        /// is parsed without error.
        /// </summary>
        private Action<IReadOnlyDictionary<string, IProductRight>> _productRightUpdated;
        private Dictionary<string, IProductRight> _productRights;
        /// <summary>
        /// Maps each subscription's timer, which is also the handle returned to the caller, to that
        /// subscription's callback.
        /// </summary>
        private Dictionary<object, Action<IRightDate>> _level2RightListeners= new ();
        /// <summary>
        /// Created on the first ProductRightUpdated subscription. Null means polling has not
        /// started, and DoRequestProductRight and OnPassportChanged both check for this.
        /// </summary>
        private DispatcherTimer _productRightTimer = null;

        public IEnumerable<string> ProductRightIds { get; } = new List<string> { "magicwave", "aicnn", "main_force_decode" };

        private Context.IUserInfo _userInfo = null;
#pragma warning disable
        /// <summary>
        /// PassportChanged is subscribed only if UserInfo is available when the singleton is built;
        /// otherwise passport changes are not observed. HasProductRight also reads this captured
        /// reference.
        /// </summary>
        public RightCenter()
        {
            _userInfo = Sdk.WeldalioContextHelper.UserInfo;
            if (_userInfo != null)
            {
                _userInfo.PassportChanged += OnPassportChanged;
            }
        }
#pragma warning restore
        /// <summary>
        /// Each flag reads the current token's passport on every access, so nothing is cached and
        /// the value follows token changes.
        /// </summary>
        public bool IsLevel2 => NewProtocol.CurrentToken.AuthPassport.IsLevel2();

        /// <summary>
        /// Returns null when the user lacks level 2 or when the reply cannot be read. The reply is
        /// expected to hold result.leftDays and result.leftDate. A leftDays value that does not
        /// parse leaves LeftDays at 0, while a leftDate that does not match the format throws and
        /// the method returns null.
        /// </summary>
        public async Task<IRightDate> GetLevel2RightExpirationDate()
        {
            if (IsLevel2)
            {
                var cookie = Sdk.CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(cookie))
                {
                    cookie = await Sdk.CookieManager.ForceGetCookie();
                }
                var result = await Weldalio.Core.Globals.HttpGetStringAsync("http://sp.portal.example/ca/userpro/getleftdays/sid/36/", cookie);
                try
                {
                    using var doc = System.Text.Json.JsonDocument.Parse(result);
                    var root = doc.RootElement;
                    var r = root.GetProperty("result");
                    var leftDays = r.GetProperty("leftDays");
                    var leftDate = r.GetProperty("leftDate");
                    double.TryParse(leftDays.ToString(), out var days);
                    var expTime = DateTime.ParseExact(leftDate.ToString(), "yyyy - MM - dd", System.Globalization.CultureInfo.CurrentCulture);
                    return new RightDate
                    {
                        ExpirationDate = expTime,
                        LeftDays = days,
                    };
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        private async void OnLevel2RightTimerTick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer timer)
            {
                // The fetch is skipped if the handle was unsubscribed. The second lookup after the
                // await drops the result if UnSubscribeLevel2Right ran while the fetch was
                // pending.
                if (_level2RightListeners.TryGetValue(sender, out var callback) && callback != null)
                {
                    var value = await GetLevel2RightExpirationDate();
                    if (_level2RightListeners.TryGetValue(sender, out var cb))
                    {
                        cb?.Invoke(value);
                    }
                }
            }
        }

        /// <summary>
        /// The first callback comes after one full interval, not immediately. The returned timer is
        /// the handle to pass to UnSubscribeLevel2Right.
        /// </summary>
        public object SubscribeLevel2Right(TimeSpan interval, Action<IRightDate> callback)
        {
            var timer = new DispatcherTimer { Interval = interval };
            timer.Tick += OnLevel2RightTimerTick;
            _level2RightListeners[timer] = callback;
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Only a registered timer is stopped and detached. The entry is removed in every case, so
        /// an unknown or repeated id does nothing.
        /// </summary>
        public void UnSubscribeLevel2Right(object id)
        {
            if (id is DispatcherTimer timer)
            {
                if (_level2RightListeners.TryGetValue(id, out var callback))
                {
                    timer.Stop();
                    timer.Tick -= OnLevel2RightTimerTick;
                }
            }
            _level2RightListeners.Remove(id);
        }

        public bool IsLevel2ExHS => NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS();

        public bool IsHongkongLevel2 => NewProtocol.CurrentToken.AuthPassport.IsHongkongLevel2();

        public bool IsUSARealtimeVip => NewProtocol.CurrentToken.AuthPassport.IsUSARealtimeVip();

        public bool IsCMERealtime => NewProtocol.CurrentToken.AuthPassport.IsCMERealtime();

        public bool IsCBOTRealtime => NewProtocol.CurrentToken.AuthPassport.IsCBOTRealtime();

        public bool IsCOMEXRealtime => NewProtocol.CurrentToken.AuthPassport.IsCOMEXRealtime();

        public bool IsNYMEXRealtime => NewProtocol.CurrentToken.AuthPassport.IsNYMEXRealtime();

        /// <summary>
        /// Only the three known ids map to numbers, which are passed with 8 to the passport's
        /// HasPermission. Any other id, or a missing user or passport, gives false. For example,
        /// "aicnn" checks HasPermission(8, 28).
        /// </summary>
        public bool HasProductRight(string productId)
        {
            int productNumber = productId switch
            {
                "magicwave" => 12,
                "aicnn" => 28,
                "main_force_decode" => 31,
                _ => -1,
            };
            if (productNumber > 0)
            {
                return _userInfo?.Passport?.HasPermission(8, productNumber) ?? false;
            }
            return false;
        }

        /// <summary>
        /// Walks data.products.valid and keeps entries that have all of id, remainDays, endAt and
        /// name. remainDays and endAt are read as strings and then parsed, and a repeated id keeps
        /// the last entry. A reply missing any level of this structure still yields an empty
        /// dictionary, which is stored and sent to listeners. Any parse error returns null and
        /// leaves the stored rights and listeners untouched.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, IProductRight>> GetAllProductRight()
        {
            var cookie = Sdk.CookieManager.GetOfficialSiteCookie();
            if (string.IsNullOrEmpty(cookie))
            {
                cookie = await Sdk.CookieManager.ForceGetCookie();
            }
            var result = await Weldalio.Core.Globals.HttpGetStringAsync("https://vaserviece.portal.example/strategy/public/api.php?con=home&act=index", cookie);
            try
            {
                var dict = new Dictionary<string, IProductRight>();
                using var doc = System.Text.Json.JsonDocument.Parse(result);
                var root = doc.RootElement;
                if (root.TryGetProperty("data", out var data))
                {
                    if (data.ValueKind == System.Text.Json.JsonValueKind.Object)
                    {
                        if (data.TryGetProperty("products", out var products))
                        {
                            if (products.ValueKind == System.Text.Json.JsonValueKind.Object)
                            {
                                if (products.TryGetProperty("valid", out var valid_array))
                                {
                                    if (valid_array.ValueKind == System.Text.Json.JsonValueKind.Array)
                                    {
                                        foreach (var valid in valid_array.EnumerateArray())
                                        {
                                            if (valid.TryGetProperty("id", out var value_id) &&
                                                valid.TryGetProperty("remainDays", out var value_remainDays) &&
                                                valid.TryGetProperty("endAt", out var value_endDate) &&
                                                valid.TryGetProperty("name", out var value_name))
                                            {
                                                var time = DateTime.Parse(value_endDate.GetString());
                                                var days = double.Parse(value_remainDays.GetString());
                                                var id = value_id.GetString();
                                                var name = value_name.GetString();
                                                dict[id] = new ProductRightDate
                                                {
                                                    ExpirationDate = time,
                                                    LeftDays = days,
                                                    Id = id,
                                                    Name = name,
                                                };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                _productRights = dict;
                _productRightUpdated?.Invoke(dict);
                return dict;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the next poll interval from the result. If any right has LeftDays below 2, for
        /// example 1.5, the timer waits 2 hours. Otherwise, including for an empty dictionary or a
        /// failed fetch, it waits one day.
        /// </summary>
        private async Task DoRequestProductRight()
        {
            var dict = await GetAllProductRight();
            if (_productRightTimer != null)
            {
                //如果全部权限都有效，则等待24小时后再检测
                if (dict != null)
                {
                    if (dict.Any(item => item.Value.LeftDays < 2))
                    {
                        _productRightTimer.Interval = new TimeSpan(2, 0, 0);
                    }
                    else
                    {
                        _productRightTimer.Interval = new TimeSpan(1, 0, 0, 0);
                    }
                }
                else
                {
                    _productRightTimer.Interval = new TimeSpan(1, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// The timer is stopped during the request so ticks cannot overlap, then restarted so the
        /// new interval takes effect.
        /// </summary>
        private async void OnProductRightTimerTick(object sender, System.EventArgs e)
        {
            _productRightTimer.Stop();
            await DoRequestProductRight();
            _productRightTimer.Start();
        }

        /// <summary>
        /// The timer is assigned before the first request because DoRequestProductRight only
        /// changes a non-null timer; this way its interval is set before Start. The first request
        /// runs immediately rather than after an interval.
        /// </summary>
        async Task AddProductRightListener()
        {
            if (_productRightTimer == null)
            {
                _productRightTimer = new DispatcherTimer();
                _productRightTimer.Tick += OnProductRightTimerTick;
                await DoRequestProductRight();
                _productRightTimer.Start();
            }
        }

        public event Action<IReadOnlyDictionary<string, IProductRight>> ProductRightUpdated
        {
            add
            {
                _productRightUpdated += value;
                // This call is not awaited, so the handler is added at once and the first fetch
                // finishes later. Only the first subscription starts polling.
                AddProductRightListener();
            }
            // Removing handlers does not stop the timer.
            remove { _productRightUpdated -= value; }
        }

        /// <summary>
        /// Refetches immediately, stopping the timer meanwhile, but only once polling has begun.
        /// </summary>
        private async void OnPassportChanged()
        {
            if (_productRightTimer != null)
            {
                _productRightTimer.Stop();
                await DoRequestProductRight();
                _productRightTimer.Start();
            }
        }
    }
}
