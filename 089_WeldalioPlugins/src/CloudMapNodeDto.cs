/*
 * A tree node for a cloud map: each node carries a name, display text, a weight, an optional
 * numeric value, a security code and market, two loose key-value bags and child nodes of the same
 * type.
 */
using System.Collections.Generic;

namespace Weldalio.Plugins
{
    public class CloudMapNodeDto
    {
        /// <summary>
        /// 板块名
        /// </summary>
        public string Name { get; set; }

        public string DisplayValue { get; set; }

        public double Weight { get; set; }

        public double? Value { get; set; }

        /// <summary>
        /// 自定义标签
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Children starts as an empty list rather than null, so code can add to it or walk it
        /// without a null check.
        /// </summary>
        public List<CloudMapNodeDto> Children { get; set; } = new List<CloudMapNodeDto>();

        public string NodeSecurityCode { get; set; }

        public string NodeSecurityMarket { get; set; }

        public Dictionary<string, object> NodeData { get; set; }

        public Dictionary<string, object> DisplayData { get; set; }

        public bool IsShowNode { get; set; }

        public bool IsRoot { get; set; }
    }
}
