using System.ComponentModel;

namespace Weldalio.Sdk.ContentSecurity
{
    /// <summary>
    /// Ids for content review of the named user-input scenes. They must match the ids the review
    /// service knows.
    /// </summary>
    public enum SecurityAppId
    {
        /// <summary>
        /// The Description attribute labels each scene for display and logging.
        /// </summary>
        [Description("文本类画线")]
        TextBasedLineDraw = 324,

        [Description("自选板块重命名")]
        SelfBlockRename = 325,

        [Description("策略板块-编辑策略名称")]
        StrategyNameEdit=328,

        [Description("策略板块-搜索")]
        StrategySearch = 332,

        [Description("股市便签&文字标记")]
        StickyNoteTextMarker = 334,

        /// <summary>
        /// The stock notes' own name for the same scene (108's note group).
        /// </summary>
        笔记 = StickyNoteTextMarker,

        [Description("自定义tab名称")]
        CustomTabName = 335,

        [Description("指标编写&指标名称")]
        IndicatorEditName = 336,

        /// <summary>
        /// The rename box of an indicator written in the my-language editor (the same scene).
        /// </summary>
        MyLanguage = IndicatorEditName,

        [Description("发现-应用名称")]
        DiscoverApplicationName = 338,

        /// <summary>
        /// The top-right search box.
        /// </summary>
        [Description("顶部右上角搜索框")]
        SearchBox =382,
        // The discovery's app rename (the application name app), and its added web address.
        QuickLaunch = DiscoverApplicationName,
        Discovery_Search = 383,
        // The quotation page's handicap tabs check their new names under this name: the custom tab name scene.
        Advice = CustomTabName,
    }
}
