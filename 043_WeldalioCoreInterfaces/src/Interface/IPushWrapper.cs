/*
 * Raises ParseDataPushed with the wrapper itself and a TData value, and exposes Close.
 */
using System;

namespace Weldalio.Core.Interfaces.Interface
{
    public interface IPushWrapper<TData>
    {
        event Action<IPushWrapper<TData>, TData> ParseDataPushed;
        void Close();
    }
}
