/*
 * Settable template style and chart size for a configurable chart template.
 */
using GalvoLin.Abstractions;

namespace Weldalio.Sdk
{
    public interface ITemplateConfiguarable
    {
        TemplateStyle TemplateStyle { set; get; }
        ChartSize ChartSize { get; set; }
    }
}
