using Weldalio.UGC.Service;
using Weldalio.Table.BaseModel;
using System.Threading.Tasks;

namespace Weldalio.Sdk.Interface
{
    /// <summary>
    /// 多组收藏类头部配置
    /// </summary>
    public interface IFavoriteHeaderSync
    {
        /// <summary>
        /// 获取版本
        /// </summary>
        long GetVersion();

        /// <summary>
        /// 获取当前状态是否暂停状态
        /// </summary>
        bool IsStop();

        /// <summary>
        /// 恢复状态，允许本地操作向云端同步
        /// </summary>
        Task<Weldalio.UGC.Service.SchemeDataDto> SetStart(long version);

        /// <summary>
        /// 设置当前账户下的INUsed配置schemeId  全量上传
        /// </summary>
        Task<bool> SetInUsedId(string schemeId);

        /// <summary>
        /// 修改方案名称(含INUsed版本) 全量上传
        /// </summary>
        Task<bool> UpdateHeaderGroup(SchemeDto schemeDto);

        /// <summary>
        /// 方案重命名 由于双击操作 增量上传
        /// </summary>
        Task<bool> ReNameHeadGroup(string ID, string newName);

        /// <summary>
        /// 删除方案 增量上传
        /// </summary>
        Task<bool> RemoveScheme(string schemeId);

        /// <summary>
        /// 方案顺序调整 增量上传
        /// </summary>
        Task<bool> ChangeOrderAsync(string schemeId, int newOrder);

        /// <summary>
        /// 新增方案 增量上传
        /// </summary>
        Task<bool> AddScheme(SchemeDto schemeDto);

        /// <summary>
        /// 保存表格视图: the scheme category in the view category (viewId) of the table (name, category)
        /// </summary>
        Task<bool> TableSaveView(string name, string category, string viewId, string schemeCategory);

        /// <summary>
        /// 保存表格页面: the scheme in the page category (layoutId) of the table (name, category)
        /// </summary>
        Task<bool> TableSavePage(string name, string category, string schemeId, string layoutId);
    }
}
