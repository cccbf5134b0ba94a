/*
 * Groups a security, a security grid, an outer data provider and a paint grid container, so the
 * four can be passed around together as one object.
 */
using Weldalio.Core;
using Weldalio.Interface;

namespace Weldalio.CompositeControl.OptionControl
{
    public class CellModelInfo
    {
        public Security Security { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }

        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Container { get; set; }

        /// <summary>
        /// Stores each argument exactly as given, including null.
        /// </summary>
        public CellModelInfo(Security security, ISecurityGrid securityGrid, IPaintGridOuterDataProvider dataProvider, IPaintGridContainer container)
        {
            Security = security;
            SecurityGrid = securityGrid;
            DataProvider = dataProvider;
            Container = container;
        }
    }
}
