/*
 * Handles page-related gateway requests from a PageModel body: it reports the current entries,
 * switches to a named page, or opens a security in the quotation view, optionally pointing the F10
 * view at a URL built from the security's market and code. Work touching UI services runs on the
 * WPF application dispatcher; the query and named-page paths wait for it, while the two security
 * paths queue it and reply success at once.
 */
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using System.Windows;

namespace Weldalio.Sdk
{
    public class GatewayPage : GatewayBusindessBase
    {
        private readonly string url = @"http://f10.quotes.example/";
        public GatewayPage()
        {
        }
        public override Task<string> DealQueryMessage(int nClientId, GatewayMessage msg)
        {
            var pageModel = msg.DeserializeTo<PageModel>(JsonOptions);
            // Both a body that deserializes to null and one without a page type are rejected
            // before dispatch.
            if (pageModel == null || pageModel.PageType == null)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "request message is bad", statusCode: 1));
            }
            switch (pageModel.PageType)
            {
                case OperationPageType.Query:
                    return HandleQuery(msg, pageModel);
                case OperationPageType.GoToPage:
                    return HandleGoToPage(msg, pageModel);
                case OperationPageType.GoToQuotationPage:
                    return HandleGoToQuotationPage(msg, pageModel);
                case OperationPageType.F10Page:
                    return HandleGoToF10Page(msg, pageModel);
                default:
                    return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"{pageModel.PageType} is not exist", statusCode: 1));
            }
        }

        private async Task<string> HandleQuery(GatewayMessage msg, PageModel pageModel)
        {
            // GetCurrentEntries runs on the dispatcher thread, and the await brings its result
            // back to build the reply.
            var entries = await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                return ContextServiceLocator.Get<IClawEntryService>().GetCurrentEntries();
            });
            // The reply echoes the request's page type and carries the entries in Data.
            var model = new PageModel() { PageType = pageModel.PageType, Data = entries };
            var response = new ResponseGatewayMessage() { Cmd = msg.Cmd, ContextId = msg.ContextId, Content = model };
            return JsonSerializer.Serialize(response, JsonOptions);
        }

        private async Task<string> HandleGoToPage(GatewayMessage msg, PageModel pageModel)
        {
            var page = pageModel.DeserializeTo<PageCell>(JsonOptions);
            var isSuccess = await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                return ContextServiceLocator.Get<IClawEntryService>().GoToPage(page.PageName);
            });
            // The reply follows GoToPage's result, so an unknown page name yields status 1 with
            // the name in the message.
            return isSuccess ? ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, "success") : ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"{page.PageName}不存在", statusCode: 1);
        }

        private Task<string> HandleGoToQuotationPage(GatewayMessage msg, PageModel pageModel)
        {
            var page = pageModel.DeserializeTo<PageCell>(JsonOptions);
            if (page?.Stock == null)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "request message is bad", statusCode: 1));
            }
            // BeginInvoke queues the work without waiting, so the success reply below only means
            // the request was accepted, not that the page changed.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                var args = new KeyboardElfResultCastArgs();
                args.new_security = new Security(page.Stock.Market, page.Stock.Code);
                // The quotation page is shown first, and the security is then cast to it through
                // keyboard_elf_result_cast on the main window.
                ContextServiceLocator.Get<IClawEntryService>().GoToPage(PageNames.QuotationPage);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            });
            return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, "success"));
        }

        private Task<string> HandleGoToF10Page(GatewayMessage msg, PageModel pageModel)
        {
            var page = pageModel.DeserializeTo<PageCell>(JsonOptions);
            if (page?.Stock == null)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "request message is bad", statusCode: 1));
            }
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                var args = new KeyboardElfResultCastArgs();
                args.new_security = new Security(page.Stock.Market, page.Stock.Code);
                // The URL is computed from the new Security before any navigation, then applied
                // last through F10_url_change_cast once the quotation page and security are set.
                var address = GetF10WebUrl(args.new_security);
                ContextServiceLocator.Get<IClawEntryService>().GoToPage(PageNames.QuotationPage);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                ConsoleCommands.F10_url_change_cast.command.Execute(address, Application.Current.MainWindow);
            });
            return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, "success"));
        }

        private string GetF10WebUrl(Security security)
        {
            // Default form is the base URL joined with the code plus a trailing slash; since the
            // base already ends in a slash, code 600000 gives the base followed by 600000/.
            var f10_url = Path.Combine(url, security.Code.ToString());
            if (IsF10WebSecurityWidthMarket(security))
            {
                // Markets accepted by IsF10WebSecurityWidthMarket put the parent market's OldID
                // before the code: an OldID of 1 with code 600000 gives the base followed by
                // 1/600000/.
                var id1 = security.Market!.ParentMarket!.Info.OldID;
                f10_url = url + id1.ToString() + "/" + security.Code.ToString() + "/";
            }
            else if (security.Market.IsOneOf(Markets.UKQBYG))
            {
                // Uses the market's own OldID rather than its parent's, in the same id/code/
                // layout.
                var id2 = security.Market!.Info.OldID;
                f10_url = url + id2.ToString() + "/" + security.Code.ToString() + "/";
            }
            else
            {
                f10_url += "/";
            }
            return f10_url;
        }

        private bool IsF10WebSecurityWidthMarket(Security security)
        {
            // A security that Security.IsNullOrBad reports yields false before its market is read.
            if (Security.IsNullOrBad(security)) return false;
            return security.Market!.IsOneOfShanghaiShenzhenStockA() ||
                   security.Market.IsOneofBonds() ||
                   security.Market.IsOneOfStockB() ||
                   security.Market.IsOneOf(Markets.UKQBYG, Markets.UZZI) ||
                   security.Market.IsOption();
        }
    }
}
