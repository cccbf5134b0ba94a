using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Context
{
    /// <summary>
    /// TimeStamp is stored as text in the format shown, not as a DateTime.
    /// </summary>
    public class StickyNote
    {
        /// <summary>
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string TimeStamp { get; set; } = string.Empty;

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; } = string.Empty;
    }

    /// <summary>
    /// Notes belong to one security, which is fixed when the object is created.
    /// </summary>
    public class SecurityStickyNote
    {
        public SecurityStickyNote(Security security)
        {
            this.Security = security;
        }

        public Security Security { get; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// 标题是否显示
        /// </summary>
        public bool TitleVisible { get; set; } = true;

        /// <summary>
        /// 便签列表
        /// </summary>
        public List<StickyNote> StickyNotes { get; set; } = new List<StickyNote>();
        /// <summary>
        /// 标题颜色 #开头的RGB格式
        /// </summary>
        public string TitleColor { get; set; }
    }
}
