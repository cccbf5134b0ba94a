/*
 * Pairs an InfoType with a category, storing the raw text in category and a bracketed copy in
 * category_text_block.
 */
using Weldalio.Core.DataModel.Enums;

namespace Weldalio.Core
{
    public class InfoConfigItem
    {
        /// <summary>
        /// my type;
        /// </summary>
        public InfoType type { get; set; }
        /// <summary>
        /// the category wrapped in [], empty for multiply_futures
        /// </summary>
        public string category_text_block { get; set; } = string.Empty;
        public string category = string.Empty;
        public InfoConfigItem(InfoType type, string category_text_block)
        {
            this.type = type;
            this.category = category_text_block;
            // multiply_futures keeps category_text_block empty; any other type given "abc" gets
            // "[abc]".
            if (!this.type.Equals(InfoType.multiply_futures))
            {
                this.category_text_block = "[" + category_text_block + "]";
            }
        }
        
    }
}
