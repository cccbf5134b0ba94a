using System;
using System.Collections.Generic;
using Window = System.Windows.Window;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// Sticky notes bound to securities, with sync and note windows.
    /// </summary>
    public interface IStickyNoteManager : IWeldalioInterface
    {
        /// <summary>
        /// 数据监测事件
        /// </summary>
        event Action<IReadOnlyList<Security>> StickyNoteChanged;

        /// <summary>
        /// 获取证券绑定的便利贴数据
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        SecurityStickyNote GetStickyNote(Security security);

        ///<summary>
        /// 判断是否绑定有便利贴数据
        /// </summary>
        bool StickyNoteExist(Security security);
        /// <summary>
        /// 获取所有有便利贴数据的证券
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<SecurityStickyNote> GetAllStickyNote();

        /// <summary>
        /// 设置新的标题
        /// </summary>
        /// <param name="security"></param>
        /// <param name="title"></param>
        /// <param name="visiable"></param>
        /// <param name="updateNow">是否立即生效</param>
        void SetStickyNoteTitle(Security security, string title, bool visiable, bool updateNow = false);

        /// <summary>
        /// 批量修改标题
        /// </summary>
        /// <param name="securityStickyNote"></param>
        /// <param name="updateNow"></param>
        void SetStickyNoteTitles(IReadOnlyList<SecurityStickyNote> securityStickyNote, bool updateNow = false);

        /// <summary>
        /// 将便利贴绑定到证券,可能存在将证券的便利贴信息清空的情况
        /// </summary>
        /// <param name="security"></param>
        /// <param name="toAdd"></param>
        /// <param name="toDelete"></param>
        void SetStickyNote(Security security, IReadOnlyList<StickyNote> toAdd, IReadOnlyList<string> toDelete);

        /// <summary>
        /// 发送同步消息（扔给交易部）
        /// </summary>
        void Save();

        /// <summary>
        /// 证券的便利贴是否已经开始同步
        /// </summary>
        bool SyncEnabled { get; }

        /// <summary>
        /// 更新便利贴的显示与否
        /// </summary>
        /// <param name="security">证券</param>
        /// <param name="titleKey">便利贴的名称（用于唯一定位便利贴）</param>
        /// <param name="owner">要特个根窗口</param>
        void ShowStickyWindow(Security security, string titleKey, Window owner);        
    }
}
