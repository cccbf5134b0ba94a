using System;

namespace Weldalio.Sdk
{
    public class OpenQuotePageRightEventArgs : EventArgs
    {
        public string IndicatorName { get; set; }
        public string UniqueId { get; set; }
        public string Code { get; set; }
        public Action Operation { get; set; }
        public bool ForceRefresh { get; set; }
        /// <summary>
        /// Defaults to true, so opening navigates unless a caller turns it off.
        /// </summary>
        public bool ShouldNavigate { get; set; } = true;
        /// <summary>
        /// Nested Action hides System.Action inside this class.
        /// </summary>
        public enum Action
        {
            Open,
            Close,
            // 002's chart groups open the right page by these: each opens it, as Open does.
            OpenQuotePageRight = Open,
            IndicatorEditor = Open,
            ADD_INDICATOR = Open,
            // 063's indicator lists open a Pine Script indicator there to edit it: the right page opens on it, as Open.
            Edit = Open,
            // 076's level-2 A-share page hides its right editor layer by this: a close.
            Hide = Close,
        }
    }
}
