using System;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 通知数据,
    /// Group为顶级数据，item为Group下的子级数据，具体样式数据
    /// </summary>
    public interface INotifyData
    {
        /// <summary>
        /// 标题
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// 扩展链接
        /// </summary>
        string Url{ get; set; }

        /// <summary>
        /// 构建时间
        /// </summary>
        string BuildTime { get; }

        /// <summary>
        /// 功能号
        /// </summary>
        string Funcation { get; set; }

        /// <summary>
        /// 扩展字段1
        /// </summary>
        string Expand1 { get; set; }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        string Expand2 { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        string ValidTime { get; set; }

        /// <summary>
        /// 消息传送的PushId
        /// </summary>
        string PushId { get; set; }

        /// <summary>
        /// 是否已弹出
        /// </summary>
        bool IsPopu { get; set; }

        /// <summary>
        /// 是否已读
        /// </summary>
        bool IsRead { get; set; }

        /// <summary>
        /// 组分类
        /// </summary>
        int GropuType { get; }

        /// <summary>
        /// 图片路径
        /// </summary>
        string ImgUrl { get; set; }

        /// <summary>
        /// 接收到的时间
        /// </summary>
        DateTime Time { get; }

        /// <summary>
        /// 是否是默认的pushId
        /// </summary>
        bool IsDefaultPushId { get; }

        /// <summary>
        /// 消息内容是否为富文本内容，区分是否直接使用Messge内容来用做弹窗Message和Tip信息
        /// </summary>
        bool IsRichText { get; set; }
    }
}
