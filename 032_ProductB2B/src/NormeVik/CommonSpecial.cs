/*
 * Defines the application entry and product description for one B2B edition. RunInstance pairs an
 * ApplicationSpecial with a Product and hands both to B2BApplication.RunProduct. The Product is
 * built on this namespace's InstanceFactory, which supplies the edition's pages, widgets and
 * configs. The Product also replaces the web-app categories and items, and registers one extra
 * browser dispatcher.
 */
namespace Product.B2B.NormeVik;

using System;
using System.Collections.Generic;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;

public class ApplicationSpecial : B2BApplication {
    public static void RunInstance() => B2BApplication.RunProduct(new ApplicationSpecial(), new Product());

    public static string ProductName => "双子星新一代行情交易终端";

    /// <summary>
    /// Spells out the full name of the Product class declared below, so moving or renaming that
    /// class means updating this string as well.
    /// </summary>
    public override string ProductTypeName => "Product.B2B.NormeVik.Product";

    public override string ProductId => "WeldalioB2BNormeVik";
}

public class Product : B2BProduct {
    public Product() : base(new InstanceFactory()) { }

    public override string DisplayName => ApplicationSpecial.ProductName;

    /// <summary>
    /// Expression-bodied, so each read builds a new dictionary. Keys 1 to 4 match the apptype
    /// values used by most items below; apptype 99 has no entry here.
    /// </summary>
    protected override Dictionary<int, string> ReplaceApptype => new() {
        { 1, "远航特色数据" },
        { 2, "特色数据" },
        { 3, "财经/社区" },
        { 4, "学习/帮助" },
    };

    /// <summary>
    /// Rebuilt on every read. Entries with a null name carry only an id, while the others add a
    /// name, address, thumbnail and category. Ids are parsed from fixed strings, so Guid.Parse
    /// throws FormatException on read if one of them is malformed.
    /// </summary>
    protected override List<WebAppItem> ReplaceWebAppItems => new() {
        new WebAppItem { id = Guid.Parse("e5156c58-f76d-48fa-8852-d1f36e5f2e9c"), name = null },
        new WebAppItem { id = Guid.Parse("48839628-6A7D-4CE9-960F-A2BAA6EEBD15"), name = null },
        new WebAppItem { id = Guid.Parse("1a9f8477-3cb7-4088-a0da-4b48af9cdf50"), name = null },
        new WebAppItem { id = Guid.Parse("c70ef885-0c9c-4e9d-b550-88b986fe28cc"), name = null },
        new WebAppItem { id = Guid.Parse("5627CAB4-6E5B-4427-BF81-FBFC1F6A1C9D"), name = "远航投教", Url = "http://edu.broker.example/", thumbnail = WebIcon.Gmxx, apptype = 4 },
        new WebAppItem { id = Guid.Parse("51CE5DA3-7B3A-4628-8F24-031311516D51"), name = "远航公告", Url = "http://www.broker.example/newsite/online/announcement.html", thumbnail = WebIcon.Sjzx, apptype = 1 },
        new WebAppItem { id = Guid.Parse("3D7C104F-470E-423B-BA73-6D65374F5B50"), name = "远航研究", Url = "http://www.broker.example/yhwz/yhyj/index.shtml", thumbnail = WebIcon.Sjzx, apptype = 1 },
        new WebAppItem { id = Guid.Parse("2434AEB0-7B80-4AFD-B55C-542EC9A593EE"), name = "下载中心", Url = "http://www.broker.example/newsite/online/downloadCenter.html", thumbnail = WebIcon.Sjzx, apptype = 99 },
        new WebAppItem { id = Guid.Parse("99E80B1D-ABF3-4577-97F1-271C302AD3DD"), name = "远航观点", Url = "http://www.broker.example/newsite/insights.html", thumbnail = WebIcon.Sjzx, apptype = 1 },
        new WebAppItem { id = Guid.Parse("8BF7F6CC-40C3-4D9E-838C-08492A37AD30"), name = "远航开户", Url = "http://www.broker.example/newsite/online/openAccount.html", thumbnail = WebIcon.Sjzx, apptype = 4 },
        new WebAppItem { id = Guid.Parse("7616862B-E220-46FB-B373-0C3EC16F08DE"), name = "营业网点", Url = "http://www.broker.example/newsite/online/branchNetwork.html", thumbnail = WebIcon.Sjzx, apptype = 4 },
        new WebAppItem { id = Guid.Parse("2DF72A0F-EF82-4511-A472-6E9919EE8C5B"), name = "在线客服", Url = "https://cdns.broker.example/cdn/online-client/#/chat", thumbnail = WebIcon.Sjzx, apptype = 4 },
        new WebAppItem { id = Guid.Parse("51F687E4-EEAE-958C-A3EA-491A892CC891"), name = "应急措施公告", Url = "https://www.broker.example/newsite/online/announcementDetail.html?docId=6956142 ", thumbnail = WebIcon.Sjzx, apptype = 99 },
        new WebAppItem { id = Guid.Parse("812A42FC-71C6-41C7-9177-BF786D07142C"), name = "重点监控证券", Url = "https://cdns.broker.example/cdn/stock-monitor/#/?from=pc", thumbnail = WebIcon.Sjzx, apptype = 1 },
        new WebAppItem { id = Guid.Parse("8CC3FCE0-2B8B-4802-9739-3B5CD9E10956"), name = "防非提示", Url = "https://www.broker.example/newsite/online/announcement.html?tab=dfzl&channel=szx", thumbnail = WebIcon.WebAlert, apptype = 2 }, 
    };

    /// <summary>
    /// Registers EtfZoneCefDispatcher on CefWinformBrowser for the DispatchEtfZone type, alongside
    /// the EtfZone page that the factory creates.
    /// </summary>
    protected override void RegisterSepcialCefDispatch() {
        CefWinformBrowser.RegisterNewDispatch(DispatchType.DispatchEtfZone, typeof(EtfZoneCefDispatcher));
    }
}
