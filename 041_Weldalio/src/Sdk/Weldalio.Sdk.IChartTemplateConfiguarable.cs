/*
 * Single-method contract for applying the default chart template.
 */
namespace Weldalio.Sdk
{
    public interface IChartTemplateConfiguarable
    {
        void ApplyDefault();
    }
}
