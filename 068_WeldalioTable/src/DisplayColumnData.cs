using System.Collections.Generic;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table;

public class DisplayColumnData
{
    public FieldIdData FieldIdData = new();
    public List<CellDataBase> ListCellDataBase = new();
}
