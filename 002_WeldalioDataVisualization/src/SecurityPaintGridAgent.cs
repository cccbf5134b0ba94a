/*
 * Creates a new grid widget for each PaintGridType, and the module exposes this agent under its
 * widget key, so the host can obtain it and ask for grids by type.
 */
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.NewSecurityGrid;

namespace Weldalio.DataVisualization
{
    public class SecurityPaintGridAgent : IPaintGridAgent
    {
        public SecurityPaintGridAgent()
        {
        }

        public ISecurityGrid CreateSecurityPaintGrid(PaintGridType paintGridType)
        {
            switch (paintGridType)
            {
                case PaintGridType.BIGGRID:
                    return new SecurityPaintGridBaseWidget();
                case PaintGridType.OptionPageGrid:
                    return new OptionPageSecurityGridWidget();
                case PaintGridType.OptionRankGrid:
                    return new OptionRankSecurityGridWidget();
                case PaintGridType.OptionWatchGrid:
                    return new OptionWatchSecurityGridWidget();
                default:
                    // Types without a case yield null, so callers have to check the result.
                    return null;
            }
        }
    }

    public class SecurityPaintGridAgentModule : ViewableModule
    {
        public SecurityPaintGridAgentModule()
        {
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.SecurityPaintGridAgent;
            }
        }

        public override object CreateObject()
        {
            // Each call builds a new, stateless agent.
            return new SecurityPaintGridAgent();
        }
    }
}
