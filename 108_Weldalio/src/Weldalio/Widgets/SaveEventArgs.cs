/*
 * Event arguments carrying a search text and a strategy flag; the constructor always sets both,
 * replacing the flag's default of true.
 */
using System;

namespace Weldalio.Widgets
{
    public class SaveEventArgs : EventArgs
    {
        public bool IsMyStrategy { get; set; } = true;
        public string SearchContent { get; set; }

        public SaveEventArgs(bool isMyStrategy, string content)
        {
            IsMyStrategy = isMyStrategy;
            SearchContent = content;
        }

    }
}
