/*
 * Holds settable cookie and app flag strings, and a read-only ServerTime value.
 */
using System;
namespace Weldalio.Core.Interfaces.DataAccess.Context
{
    public interface IContextProvider
    {
        string Cookie { get; set; }
        string AppFlag { get; set; }
        DateTime ServerTime { get; }
    }
}
