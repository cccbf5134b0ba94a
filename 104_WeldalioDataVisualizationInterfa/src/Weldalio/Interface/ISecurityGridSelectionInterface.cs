using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// A security grid's selection as the boards that host it see it: the chosen rows, whether the
    /// first row is chosen by itself when data comes, the change event, and setting or clearing the
    /// choice (the paint grids, 002's and 108's SecurityPaintGridBaseWidget, hold these).
    /// </summary>
    public interface ISecurityGridSelectionInterface
    {
        bool AutoSelectedFirstSecurity { get; set; }

        List<Security> SelectedSecurities { get; }

        event EventHandler SecuritySelectionChanged;

        void SetSelectedSecurity(Security security, int index = -1);

        void ClearSelection();

        /// <summary>Clears the choice and has the first row chosen once the next list is loaded.</summary>
        void NeedAutoSelectWhenDataLoaded();
    }
}
