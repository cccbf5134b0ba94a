/*
 * Carries the order level a data source reports; null when it has none.
 */
using System;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Widgets
{
    public class IndexEventArgs : EventArgs
    {
        public IOrderLevel IndexData { get; set; }
    }
}
