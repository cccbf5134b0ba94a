namespace Weldalio.Sdk
{
    /// <summary>
    /// Records where a navigation came from so the target can act differently for each source.
    /// </summary>
    public enum where_from_type
    {
        /// <summary>
        /// none means the source was not specified.
        /// </summary>
        none = 0,
        is_from_keyboard = 1,
        is_from_blockSameCol = 2,
        is_from_list = 3,
        is_from_transaction_history = 4,
        is_from_releted_page = 5,
        is_from_title_bar_click = 6,
        is_from_status_bar_click = 7,
        is_form_F3_F4 = 8,
        is_quotation_no_handled = 9,
        is_list_Clear = 10,
        is_from_multiStock = 11,
        is_fraom_page = 12,
        is_from_belongs = 13,
        is_from_futures_outer_trade = 14,
        is_from_forward_looking = 15,
        is_from_limitup_gene = 16,
        is_from_hotpage_search = 17,
        is_from_history_trend = 18,
        is_from_web = 19,
        IsFromStockSelfCode = 20,
        is_from_intelligence = 21,
        IsFromBothSelfCode = 22,
        IsFromFuturesWatchList = 23,
        IsFromMultiStock = 24,
        IsFromKeyBoardF10 = 25,
        CandleBlockConceptIndex = 26,
        // A block opened from the keyboard elf's list (076 FuturesPage; Ruling 3: the next free number).
        keyboardelf_OpenBlock = 27,
    }
}
