/*
 * A page-view record whose event name defaults to pc_page_view. When it is described as text, it
 * prefers the page name from its common properties.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Weldalio.Sdk;
using Product.B2B.BehaviorAnalysis;
using static Product.B2B.BehaviorAnalysis.BehaviorConfig;
namespace Product.B2B.BehaviorAnalysis
{
    public class PageViewBehavior
        : BaseBehavior
    {
        /// <summary>
        /// 上报埋点的时候一定要改成pc_page_view
        /// </summary>
        [JsonPropertyName("event")]
        public override string @event { get; set; } = "pc_page_view";
        /// <summary>
        /// Keeps originalData for the base identifier.
        /// </summary>
        public PageViewBehavior(BratenorModel originalData) : base(originalData) { }

        /// <summary>
        /// Leaves OriginalData null, so ToString works only while a page name is present.
        /// </summary>
        public PageViewBehavior() { }

        public override string ToString()
        {
            // Both CommonProperty and pc_page_name must be non-null to take this branch. Otherwise
            // the base text is used.
            if (this.CommonProperty?.pc_page_name != null)
            {
                return CommonProperty.pc_page_name;
            }

            // Needs OriginalData; with the parameterless constructor it is null here.
            return base.ToString();
        }
    }
}
