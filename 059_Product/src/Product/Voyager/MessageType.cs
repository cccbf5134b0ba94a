/*
 * Values follow declaration order from zero, so CreateNewSubPage is 0 and OpenAll is 5.
 */
namespace Product.Voyager
{
    /// <summary>
    /// 用EventAggregator传递的消息类别， 包括点击事件，double-click事件
    /// </summary>
    public enum MessageType
    {
        CreateNewSubPage, //双击后添加的排名的页面。
        L2SubPage,
        RightLayoutButtonClick,
        LeftLayoutButtonClick,
        CloseAll,
        OpenAll,
       

    }
}
