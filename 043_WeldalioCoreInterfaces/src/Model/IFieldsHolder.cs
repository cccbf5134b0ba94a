using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Quote fields a request or subscription asks for.
    /// </summary>
    public interface IFieldsHolder
    {
        IReadOnlyCollection<QuoteField> Fields { get; set; }
    }
}
