/*
 * Settable holder for a grid header scheme's type, identity, width, block id and cloud-update
 * flag; HeadManager defaults to list_head_scheme_manager.instance.
 */
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk.WebIntegration
{
    public class HeadSchemeInfo
    {
        public string type { get; set; } = string.Empty;
        public GridIdentity Identity { get; set; }
        public IHeaderSchemeManager HeadManager { get; set; } = list_head_scheme_manager.instance;
        public double Width { get; set; }
        public bool NeedUpdateCloud { get; set; }

        public int BlockId { get; set; }
    }
}
