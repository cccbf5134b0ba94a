/*
 * Follows the same shape as IBoardTypeSettable, but is keyed on intrade_board_type instead of
 * GridIdentity and has no get_real_array member.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
namespace Weldalio.Sdk
{
    /// <summary>
    /// 可设定个股详情表格类型的
    /// </summary>
    public interface IIntradeBoardTypeSettable
    {
        intrade_board_type GetBordType();
        void SetBoardType(intrade_board_type type);
        void SetDefaultFields(Weldalio.Core.Field field, Weldalio.Core.SortOrder order);
        void ReloadedType(intrade_board_type type, IDDtos[] column_array, string action);
        bool is_need_calc_request_list { get; set; }
    }
}
