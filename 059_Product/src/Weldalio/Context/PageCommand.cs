/*
 * Turns page navigation requests into calls on the product's main widget. PageCommand has a single
 * screen and returns it for any screen name. MainPageSreen.GotoPage matches the location against
 * known page names and builds KeyboardElfResultCastArgs carrying a fixed special security, a block
 * or a security supplied by the caller. Locations with a path are handled apart from named pages,
 * and the bool result tells callers whether a navigation was issued.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Context
{
    public class PageCommand : Singleton<PageCommand>, IPageCommand
    {
        public IPageScreen GetScreen(string screenName)
        {
            // The screen name is ignored; every request gets MainScreen.
            return MainScreen;
        }

        public void GoToPage(IPageScreen targetScreen, PageLocation location)
        {
            // A null target screen is skipped silently, and the result of GotoPage is discarded.
            targetScreen?.GotoPage(location, null);
        }

        public IPageScreen MainScreen { get; } = new MainPageSreen();
    }

    internal class MainPageSreen : IPageScreen
    {
        public string ScreenName { get; set; } = "MainScreen";
        public string CurrentPage { get { return "unknown"; } }

        public event Action<PageLocation, Dictionary<string, object>> PrePageChanged;
        public event Action<PageLocation, Dictionary<string, object>> PageChanged;
        public event Action PreClose;
        public event Action Closed;

        public void AddGoToPageFilter(Func<IPageScreen, PageLocation, Dictionary<string, object>, bool> Filter)
        {
        }

        public void Close()
        {
        }

        public bool GotoPage(PageLocation pageLocation, Dictionary<string, object> param)
        {
            // Any location with a path is handled here; it returns true only when it navigates
            // for SelfStock with a Block.
            if (pageLocation.PagePath.Any())
            {
                object objBlockObject;
                // For example, PagePath ["SelfStock"] with a null param, or with a Block entry
                // holding some other type, returns false and never reaches the page name checks
                // below.
                if (pageLocation.PagePath[0] == "SelfStock"
                    && param != null && param.TryGetValue("Block", out objBlockObject)
                    && objBlockObject is Weldalio.Core.Block block)
                {
                    var args = new KeyboardElfResultCastArgs()
                    {
                        new_security = new Weldalio.Core.Security("SPECIAL", "06"),
                        block = block,
                    };
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                    return true;
                }
                return false;
            }

            // Named pages are compared by PageName only. Each matched branch falls through to
            // return true at the end unless it returns false itself.
            if (pageLocation.PageName == PageLocations.F10Page.PageName)
            {
                var args = new KeyboardElfResultCastArgs()
                {
                    new_security = new Weldalio.Core.Security("SPECIAL", new Weldalio.Core.Code("10"))
                };
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
            }
            else if (pageLocation.PageName == PageLocations.SelfStockPage.PageName || pageLocation.PageName == PageLocations.HomePage.PageName
                || pageLocation.PageName == PageLocations.FirstPage.PageName)
            {
                var args = new KeyboardElfResultCastArgs()
                {
                };
                // The self stock, home and first pages all open the favourites page with empty
                // arguments.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage, args);
            }
            else if (pageLocation.PageName == PageLocations.AutoPage.PageName)
            {
                object objSecurity, objBlock;
                // AutoPage requires a non-null Security entry of the right type; without one it
                // returns false and opens nothing.
                if (param != null && param.TryGetValue("Security", out objSecurity) && objSecurity != null
                    && objSecurity is Weldalio.Core.Security security)
                {
                    // Securities is optional and becomes null when absent or not an IEnumerable of
                    // Security. Block falls back to Blocks.bad only when the key is absent; a
                    // present value of the wrong type gives null.
                    var args = new KeyboardElfResultCastArgs()
                    {
                        new_security = security,
                        securities = 
                            param.TryGetValue("Securities", out var objSecurities) ? 
                            (objSecurities as IEnumerable<Weldalio.Core.Security>)?.ToList() : null,
                        block = param.TryGetValue("Block", out objBlock) ? objBlock as Weldalio.Core.Block : Weldalio.DataModel.Business.Blocks.bad,
                        from_type = Weldalio.Sdk.where_from_type.other,
                    };
                    // The switch to the quotation page is requested with no arguments first, and
                    // only then is the security cast through keyboard_elf_result_cast.
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                }
                else
                {
                    return false;
                }
            }
            else if (pageLocation.PageName == PageLocations.QuotationPage.PageName)
            {
                object objSecurity;
                if (param != null && param.TryGetValue("Security", out objSecurity) && objSecurity != null
                    && objSecurity is Weldalio.Core.Security security)
                {
                    var args = new KeyboardElfResultCastArgs()
                    {
                        new_security = security,
                    };
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                }
                else
                {
                    // Without a usable Security, the quotation page still opens, using a fixed
                    // special code instead of returning false.
                    var args = new KeyboardElfResultCastArgs()
                    {
                        new_security = new Weldalio.Core.Security("SPECIAL", new Weldalio.Core.Code("05")),
                    };
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                }
            }
            else if (pageLocation.PageName == PageLocations.RecentViewedPage.PageName)
            {
                // Uses the same special code as the SelfStock path case, but with the my_recent
                // block.
                var args = new KeyboardElfResultCastArgs()
                {
                    new_security = new Weldalio.Core.Security("SPECIAL", "06"),
                    block = Weldalio.DataModel.Business.Blocks.my_recent,
                };
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
            }
            else
            {
                // Unrecognised page names return false.
                return false;
            }

            return true;
        }
    }
}
