using System.Collections.Generic;
using System.Windows;
using Weldalio.Table.Core.Rendering.Engine;

namespace Weldalio.Table.Core.Rendering.Cell
{
    /// <summary>
    /// What the cell render engine reads from a cell's description: the renderer to use (CellType),
    /// the value, its alignment and the named attributes of CellProperties. The engine stores the
    /// laid-out result back in RenderResult, where hit tests find it.
    /// </summary>
    public interface ICellMetaData
    {
        string CellType { get; set; }

        double MaxWidth { get; set; }

        object Value { get; set; }

        string Tag { get; set; }

        HorizontalAlignment HorizontalAlignment { get; set; }

        IReadOnlyDictionary<string, object> Attributes { get; }

        void AddAttribute(string key, object value);

        T GetAttribute<T>(string key);

        IRenderResult RenderResult { get; set; }
    }
}
