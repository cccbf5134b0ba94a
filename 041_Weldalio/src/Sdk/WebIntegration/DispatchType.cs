namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// Each bridge kind has a fixed explicit number, so keep existing numbers unchanged and add new
    /// kinds after EscReceipt.
    /// </summary>
    public enum DispatchType
    {
        WeldalioCef = 0,
        CefExternal = 1,
        external = 2,
        Quote = 3,
        Util = 4,
        WindowOperation = 5,
        HeadScheme = 6,
        Passport = 7,
        JsObj = 8,
        Session = 9,
        Cache = 10,
        fileReader = 11,
        fileWriter = 12,
        XdMgr = 13,
        Info = 14,
        ExtendDispather = 15,
        HelpManual = 16,
        Announcement = 17,
        NewsBox = 18,
        Blazer = 19,
        Questionnaire = 20,
        EscReceipt = 21,
        // The kinds the B2B editions name (in the order of their callers).
        HxTransaction = 22,
        HttpResourceRequestHandler = 23,
        HandleBeforeDownload = 24,
        LifeSpanHandle = 25,
        WebTradeInterface = 26,
        Questionnaire_extend = 27,
        DispatchEtfZone = 28,
        // The tick kinds 092's web_windows_show names.
        CefWinformBrowserTick = 29,
        BrowserControlTick = 30,
        SetTickFrequency = 31,
        // The kinds 108's tabbed browser hands its browser.
        Default_security = 32,
        Out_indicator = 33,
        // The kind 076's HKWoLunPage gives its web pages.
        JSDispatch = 34,
        AddStockexchange = 35,
        EnableIwencaiStockSelection = 36,
        // The kinds other pages hand their browsers (108's notification item and 002's AI trend handler, 076's and
        // 059's creation platform pages, 092's F10 page, the FenviVio and ZalmeVo title bars).
        App = 37,
        NuniqueString = 38,
        WebBrowerInvStage = 39,
        Cefsharp = 40,
        MyProcess = 41,
        Weldalio = 42,
        Other = 43,
        Service = 44,
        // The kind ZalvoTro's title bar gives its quote window's browser.
        EsyQuote = 45,
        // The kind the B2B discovery page's web pages are made with.
        SYSTEM_ORDER = 46,
        // The kinds 108's grid chart pages ask for.
        Cross_Executed_Script = 47,
        Clipboard = 48,
        Prop_Call = 49,
        // The kind 083's notification item gives the web dialog it opens.
        Live2D = 50
    }
}
