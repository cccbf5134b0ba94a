/*
 * Board grid types: restore the sorter, load all types with a default sort field, and inject
 * column definitions.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk
{
    public interface IBoardTypeSettable2
    {
        void RecoverSorter();

        void LoadAllType(Field defaultSort);

        void InjectType(GridBoardTypes type, IDDtos[] column_array);
    }
}
