/*
 * Answers theme and skin requests and builds string-keyed dictionaries that describe the client's
 * current state: the active security, the visible plugin components and the page route. Every skin
 * change goes through ApplyClientSkin, which persists the theme name, pushes a color scheme into
 * the application resources and refreshes the launcher. LumiLightTheme is shared state holding the
 * chosen light or dark mode; IsLumiSkinAllowed checks the current skin against it, and both Lumi
 * entry points set it before applying a skin and restore it if that fails. The view-context
 * methods run on the WPF dispatcher, walk the main window's visual tree for IClawContext elements
 * and join up to four route segments through the page display-name table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.UI;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Sylelia;
using LauncherManager = Weldalio.Sdk.Sylelia.LauncherManager;
using CefSharp;
using Newtonsoft.Json;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Context;

namespace Weldalio.ContextImpl
{
    public static class ClientContextHelper
    {

        /// <summary>
        /// Maps internal page identifiers to Chinese display names, used by GetPageDisplayName and
        /// by the route building in both GetViewRuntimeContext overloads; identifiers not in the
        /// table pass through unchanged.
        /// </summary>
        private static readonly Dictionary<string, string> _pageDic = new Dictionary<string, string>()
        {
            {"FavouritesPage", "自选"},
            {"QuotationPage", "个股"},
            {"ChineseMarketPage", "沪深京"},
            {"HkPage", "港股"},
            {"UsaPage", "美股"},
            {"GlobalMarketPage", "环球"},
            {"UkPage", "英股"},
            {"NewThreeBoardPage", "股转(新三板)"},
            {"FuturesPage", "期货"},
            {"ShangHaiGoldPage", "现货"},
            {"BondsPage", "债券"},
            {"ForeignExchangePage", "外汇"},
            {"Iwencai_page", "选股"},
            {"DiscoveryPage", "发现"},
            {"InfoPage", "资讯"},
            {"OptionPage", "期权"},
        };

        //记录一下lumi当前的亮色状态
        //true为亮色(应用ThemeLight)
        public static bool? LumiLightTheme { get; private set; }

        public static bool IsLumiSkinAllowed(string name)
        {
            // While LumiLightTheme is still null, the mode is inferred from the last applied
            // theme; for example, null with LastThemeName "ThemeDark" gives dark mode, so
            // "ThemeDark" is allowed and "ThemeLight" is not.
            bool lightMode = LumiLightTheme ?? Theme.LastThemeName == "ThemeLight";
            if (lightMode)
            {
                return name == "ThemeLight";
            }
            // In dark mode only these three dark skins pass; "ThemeLight", null or any other name
            // returns false.
            return name is "ThemeDark" or "ThemeDarkBlue" or "ThemeClassic";
        }

        //lumi入口，appearance 有 light|dark
        //仅限lumi产品
        public static void ApplyLumiTheme(string appearance)
        {
            // Any other value, including null or a differently cased "Light", is ignored without
            // changing the flag or the skin.
            if (appearance != "light" && appearance != "dark")
            {
                return;
            }
            bool lightMode = appearance == "light";
            // Returns early only when the mode is unchanged and the current skin already fits it;
            // if the flag says dark but the user has since picked ThemeLight, the skin is applied
            // again.
            if (LumiLightTheme == lightMode && IsLumiSkinAllowed(Theme.LastThemeName))
            {
                return;
            }
            // The previous flag is kept so that a failed skin change leaves LumiLightTheme as it
            // was before the exception is rethrown.
            var last = LumiLightTheme;

            LumiLightTheme = lightMode;
            try
            {
                // Dark appearance always selects ThemeClassic, not ThemeDark or ThemeDarkBlue;
                // ApplyClientSkin does nothing if that theme is already active.
                ApplyClientSkin(lightMode ? "ThemeLight" : "ThemeClassic");
            }
            catch
            {
                LumiLightTheme = last;
                throw;
            }
        }

        //仅限lumi产品
        public static bool ApplyLumiSkinAction(string action)
        {
            // Unknown actions give null, so the method returns false without touching
            // LumiLightTheme or the skin.
            var name = action switch
            {
                "skinWhite" => "ThemeLight",
                "skinClassic" => "ThemeClassic",
                "skinGrey" => "ThemeDark",
                "skinDeepBlue" => "ThemeDarkBlue",
                _ => null,
            };
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            var prev = LumiLightTheme;
            // The flag is set before the skin is applied, so it is already in effect while
            // ApplyClientSkin runs; the three dark skins all set it to false.
            LumiLightTheme = name == "ThemeLight";
            // Unlike ApplyLumiTheme, a failing skin change is swallowed after restoring the flag,
            // and the method returns false.
            try
            {
                ApplyClientSkin(name);
            }
            catch
            {
                LumiLightTheme = prev;
                return false;
            }
            return true;
        }

        public static void ApplyClientSkin(string name)
        {

            // Requesting the theme that is already applied does no work, so no scheme is applied
            // again and no change event is raised.
            if (Theme.LastThemeName == name)
            {
                return;
            }

            var scheme = Theme.CloneColorScheme(name);
            ThemeManager.Current.SetValue(ThemeConfigKeys.ThemeName, name);
            // The configured RaiseFallMode is set on the scheme before the scheme is applied to
            // the application resources, so the applied colors carry that setting.
            scheme.SetColorMode(SystemConfig.Instance.BaseSet.RaiseFallMode);
            Theme.ApplyColorScheme(Application.Current.Resources, scheme);
            // Listeners are notified only after the resources have been replaced; the launcher is
            // then restyled and started with the new theme.
            Theme.RaiseThemeColorChanged(true);
            LauncherManager.UpdateThemeStyle();
            LauncherManager.StartLauncher(false, true);
        }

        /// <summary>
        /// Maps the current theme to a component theme identifier; unknown or unset theme names
        /// fall back to the white variant, the same as ThemeLight.
        /// </summary>
        public static string GetLumiTheme()
        {
            if (Theme.LastThemeName == "ThemeLight")
            {
                return "aviator-comp-white";
            }
            if (Theme.LastThemeName == "ThemeClassic")
            {
                return "aviator-comp-dark";
            }
            if (Theme.LastThemeName == "ThemeDarkBlue")
            {
                return "aviator-comp-deep-blue";
            }
            if (Theme.LastThemeName == "ThemeDark")
            {
                return "aviator-comp-grey";
            }

            return "aviator-comp-white";
        }

        public static async Task<Dictionary<string, object>> GetMarketRuntimeContext()
        {
            // With no usable current security the result is empty; otherwise all three keys hold
            // the literal service interface name, not values queried from that service.
            if (Core.Security.IsNullOrBad(Helpers._Security))
                return new Dictionary<string, object>();
            else
                return new Dictionary<string, object>
                {
                    ["CurrentMarket"] = "IStockStatusQueryService",
                    ["TradingPhase"] = "IStockStatusQueryService",
                    ["TradeStatus"] = "IStockStatusQueryService",
                };
        }

        public static async Task<Dictionary<string, object>> GetSecurityRuntimeContext()
        {
            // The current security is read once into a local, so every lookup below uses the same
            // security.
            Core.Security security = Helpers._Security;
            if (Core.Security.IsNullOrBad(security))
                return new Dictionary<string, object>();
            
            // The abbreviated name from the name cache is preferred; if it is empty, the
            // security_name field from DataPool is used, and Name can end up null when both are
            // missing.
            string name = WeldalioContextHelper.WeldalioContext.GetInterface<Context.Misc.IStockNameCache>().
                    GetStockNameByType(security, Context.Misc.StockNameType.Abbreviation);
            if (string.IsNullOrEmpty(name))
                name = DataPool.GetValue(security, QuoteFields.security_name)?.ToString();
            // ExtGroupID and every ExchangeIdentify field are empty strings; only the price-limit
            // state and the market group are awaited, and the other values are computed
            // synchronously.
            return new Dictionary<string, object>
            {
                ["ActivateSecurity"] = new
                {
                    Code = security.Code.ToString(),
                    Name = name,
                    Market = security.Market.ToString(),
                    ExtGroupID = "",
                },
                ["ExchangeIdentify"] = new
                {
                    SecurityCode = "",
                    SecurityAlias = "",
                    MarketId = "",
                    MarketAlias = "",
                },
                ["ListingBoard"] = GetListingBoard(security),
                ["SecurityTradingStatus"] = GetTradingStatus(security),
                ["PriceLimitState"] = await GetPriceLimitState(security),
                ["MarketGroup"] = await Weldalio.Util.Singleton<ClientContextManager>.GetInstance().GetMarketGroupAsync(security),
            };
        }

        //插件自定义插件上下文，例如插图
        public static Func<Dictionary<string, object>> GetPluginContext { get; set; }

        /// <summary>
        /// Null or empty input is returned as is; for example, "HkPage" gives "港股" and "SomePage"
        /// gives "SomePage".
        /// </summary>
        public static string GetPageDisplayName(string pageName)
        {
            if (string.IsNullOrEmpty(pageName))
            {
                return pageName;
            }
            if (_pageDic.TryGetValue(pageName, out var dName))
            {
                return dName;
            }
            return pageName;

        }


        public static async Task<Dictionary<string, object>> GetViewRuntimeContext(UIElement uIElement)
        {
            Dictionary<string, object> results = new Dictionary<string, object>();
            try
            {
                // InvokeAsync with an async lambda yields an operation wrapping a Task, so the
                // first await gets that Task and the second waits for the lambda to finish;
                // visual-tree access needs the UI thread.
                await await Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    // The nearest ancestor that implements IClawContext supplies the current
                    // component state; when none is found, an empty dictionary is reported
                    // instead.
                    var clawContext = Weldalio.Util.Singleton<ClientContextManager>.GetInstance().FindAncestor<IClawContext>(uIElement);
                    results.Add("CurrentComponentViewState", clawContext != null ? await clawContext.GetPluginContext() : new Dictionary<string, object>());
                    List <Dictionary<string, object>> pageLayout = new List<Dictionary<string, object>>();
                    foreach (var uc in FindAllClawContextChild(Application.Current.MainWindow))
                    {
                        // The current component is left out of PageLayout so it appears only under
                        // CurrentComponentViewState; components returning null or empty contexts
                        // are skipped.
                        if (clawContext != uc)
                        {
                            var uCContext = uc != null ? await uc.GetPluginContext() : null;
                            if (uCContext != null && uCContext.Any())
                                pageLayout.Add(uCContext);
                        }
                    }
                    if (GetPluginContext != null)
                    {
                        // The externally registered plugin context is appended after all
                        // visual-tree components, and only when it is non-empty.
                        var _pluginContext = GetPluginContext?.Invoke();
                        if (_pluginContext != null && _pluginContext.Any())
                        {
                            pageLayout.Add(_pluginContext);
                        }
                    }
                    results.Add("PageLayout", pageLayout);
                    string route = "";
                    // Reads at most four route levels and stops at the first empty one; for
                    // example, "ChineseMarketPage", "QuotationPage", then empty gives "沪深京->个股".
                    for (int i = 0; i < 4; i++)
                    {
                        string path = Weldalio.Sdk.BratenorData.GetCurPath(i);
                        if (string.IsNullOrEmpty(path))
                        {
                            break;
                        }
                        if (_pageDic.TryGetValue(path, out string dName))
                        {
                            path = dName;
                        }
                        if (!string.IsNullOrEmpty(route))
                        {
                            route += "->" + path;
                        }
                        else
                        {
                            route = path;
                        }
                    }
                    results.Add("PageRoute", route);
                });
            }
            catch (Exception ex)
            {
                // Failures are only logged, and whatever keys were added before the exception are
                // still returned, so callers can receive a partial dictionary.
                Weldalio.Core.Protocols.Logger.Info($"GetViewRuntimeContext error: {ex}", true);
            }

            return results;
        }

        /// <summary>
        /// Same collection as the UIElement overload, except that the current component is passed
        /// in rather than found by walking up from an element.
        /// </summary>
        public static async Task<Dictionary<string, object>> GetViewRuntimeContext(Weldalio.Context.IClawContext clawContext)
        {
            Dictionary<string, object> results = new Dictionary<string, object>();
            try
            {
                await await Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    results.Add("CurrentComponentViewState",  await clawContext.GetPluginContext());
                    List<Dictionary<string, object>> pageLayout = new List<Dictionary<string, object>>();
                    foreach (var uc in FindAllClawContextChild(Application.Current.MainWindow))
                    {
                        if (clawContext != uc)
                        {
                            var uCContext = uc != null ? await uc.GetPluginContext() : null;
                            if (uCContext != null && uCContext.Any())
                                pageLayout.Add(uCContext);
                        }
                    }
                    if (GetPluginContext != null)
                    {
                        var _pluginContext = GetPluginContext?.Invoke();
                        if (_pluginContext != null && _pluginContext.Any())
                        {
                            pageLayout.Add(_pluginContext);
                        }
                    }
                    results.Add("PageLayout", pageLayout);
                    string route = "";
                    for (int i = 0; i < 4; i++)
                    {
                        string path = Weldalio.Sdk.BratenorData.GetCurPath(i);
                        if (string.IsNullOrEmpty(path))
                        {
                            break;
                        }
                        if (_pageDic.TryGetValue(path, out string dName))
                        {
                            path = dName;
                        }
                        if (!string.IsNullOrEmpty(route))
                        {
                            route += "->" + path;
                        }
                        else
                        {
                            route = path;
                        }
                    }
                    results.Add("PageRoute", route);
                });
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Info($"GetViewRuntimeContext error: {ex}", true);
            }

            return results;
        }

        /// <summary>
        /// Depth-first walk of the visual tree in child order; a visible IClawContext is collected
        /// and its subtree is not searched, so contexts nested inside it are not returned.
        /// </summary>
        private static List<Weldalio.Context.IClawContext> FindAllClawContextChild(DependencyObject parent)
        {
            var result = new List<Weldalio.Context.IClawContext>();
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if ((child as UIElement)?.IsVisible == true && child is Weldalio.Context.IClawContext targetChild)
                {
                    result.Add(targetChild);
                    continue;
                }
                // Children that are not visible IClawContext elements are searched further,
                // including hidden IClawContext elements, whose visible descendants can still be
                // collected.
                result.AddRange(FindAllClawContextChild(child));
            }
            return result;
        }

        private static async Task<string> GetPriceLimitState(Core.Security security)
        {
            var state = await WeldalioContextHelper.WeldalioContext.GetInterface<IStockStatusQueryService>().GetStockLimitState(security);
            // Raised, Drop, Blown and Tilt get their own labels; any other state yields "正常".
            switch (state)
            {
                case Context.LimitState.Raised:
                    return "涨停";
                case Context.LimitState.Drop:
                    return "跌停";
                case Context.LimitState.Blown:
                    return "炸板";
                case Context.LimitState.Tilt:
                    return "翘板";
                default:
                    return "正常";
            }
        }

        private static string GetTradingStatus(Core.Security security)
        {
            string tradingStatus = "";
            if (Core.Security.IsNullOrBad(security)) return tradingStatus;
            // The IsSzt check takes precedence, so such a security reports "退市整理" without
            // consulting its stop_brand field.
            if (security.IsSzt())
            {
                tradingStatus = "退市整理";
            }
            else
            {
                tradingStatus = GetStopInfo(security);
            }
            return tradingStatus;
        }

        private static string GetStopInfo(Core.Security security)
        {
            string stopResult = "";
            // The stop_brand field is read from DataPool; null, or a value that converts to an
            // empty string, leaves stopResult empty and leads to "正常".
            object o = DataPool.GetValue(security, QuoteFields.stop_brand);
            if (o != null)
            {
                string stopBrand = o.ValueAsString();
                if (!string.IsNullOrEmpty(stopBrand))
                {
                    stopResult = stopBrand;
                }
            }
            // A suspension label is returned only when stop_brand is non-empty and
            // Helpers.IsSecurityTrading returns true for it; ProductStatusHelper then decides
            // between temporary and full suspension.
            if (!string.IsNullOrEmpty(stopResult) && Weldalio.Sdk.Helpers.IsSecurityTrading(security, stopResult))
            {
                ProductStatusHelper helper = new ProductStatusHelper(security, stopResult);
                if (!helper.IsTemporayStop())
                {
                    return "停牌";
                }
                else
                {
                    return "临时停牌";
                }
            }
            else
            {
                return "正常";
            }
        }

        private static string GetListingBoard(Core.Security security)
        {
            // The market is parsed again from its string form, and a null at any step of the chain
            // gives an empty string instead of the Chinese short prompt.
            return Core.Market.Parse(security.Market.ToString())?.Info?.ShortPrompt?.Zh_Cn ?? "" ;
        }
    }
}
