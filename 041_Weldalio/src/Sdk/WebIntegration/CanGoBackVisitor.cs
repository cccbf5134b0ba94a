/*
 * Walks a CefSharp browser's navigation history to decide whether a back button should show. It
 * records the first entry's URL and reports visibility through the callback passed to the
 * constructor, stopping once the current entry settles the answer.
 */
using CefSharp;
using System;
using System.Windows.Controls;
using Action = System.Action;

namespace Weldalio.Sdk.WebIntegration
{
    class CanGoBackVisitor : INavigationEntryVisitor
    {
        private Button button;
        private string firstEntryUrl;
        private Action<bool> updateButtonVisibility;

        public CanGoBackVisitor(Action<bool> updateButtonVisibile)
        {
            updateButtonVisibility = updateButtonVisibile;
        }

        public void Dispose()
        { }

        /// <summary>
        /// Returning false ends the walk. Example: in history [A, B] with B current, B reports
        /// true; in [A, A] with the second entry current, it reports false because it matches the
        /// first URL.
        /// </summary>
        public bool Visit(NavigationEntry entry, bool current, int index, int total)
        {
            if (index == 0)
            {
                firstEntryUrl = entry.Url;
                if (current)
                {
                    updateButtonVisibility(false);
                    return false;
                }
            }
            else
            {
                if (current && firstEntryUrl.Equals(entry.Url))
                {
                    updateButtonVisibility(false);
                    return false;
                }
                else
                {
                    updateButtonVisibility(true);
                    return true;
                }
            }
            return true;
        }
    }
}
