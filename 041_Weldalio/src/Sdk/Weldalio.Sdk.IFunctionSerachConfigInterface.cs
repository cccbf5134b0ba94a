/*
 * Holds the settable list of recommended CodeListItem entries for function search.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IFunctionSerachConfigInterface
    {
        List<CodeListItem> RecomandItems { set;get; }
    }
}
