using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The result grid of the recommendation page, which the choose widget fills by source.
    /// </summary>
    public interface GridResultSettable
    {
        void Reset(SecurityGridWenCaiType item);

        void Loading();

        void NoResult();

        void ResetSecurities(List<Security> securities);

        void ResetBoard(GridBoardTypes type, IDDtos[] column_array);
    }
}
