/*
 * Lets a grid host read and set its GridIdentity, choose a default sort field and order, reload
 * its IDDtos columns for a type, and flag whether its request list needs recalculating.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 可设定表格类型的
    /// </summary>
    public interface IBoardTypeSettable
    {
        GridIdentity GetBordType();
        void SetBoardType(GridIdentity type);
        void SetDefaultFields(Weldalio.Core.Field field, Weldalio.Core.SortOrder order);
        void ReloadedType(GridIdentity type, IDDtos[] column_array, string action);
        IDDtos[] get_real_array();
        bool is_need_calc_request_list { get; set; }
    }
}
