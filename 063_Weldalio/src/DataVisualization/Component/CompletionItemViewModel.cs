/*
 * Holds one completion entry: a function name, its category and a short definition. All three are
 * set by the constructor and stay writable afterwards, with no change notification.
 */
namespace Weldalio.DataVisualization.Component
{
    public class CompletionItemViewModel
    {
        /// <summary>
        /// The arguments come in the order name, category, definition, so callers must pass them in
        /// that order.
        /// </summary>
        public CompletionItemViewModel(string funcName, string funcCategory, string shortDefine)
        {
            FuncCategory = funcCategory;
            ShortDefine = shortDefine;
            FuncName = funcName;
        }

        public string FuncName
        {
            get;
            set;
        }

        public string FuncCategory
        {
            get;
            set;
        }

        public string ShortDefine
        {
            get;
            set;
        }
    }
}
