namespace Product.Voyager
{
    /// <summary>
    /// 打包到消息框架所需参数
    /// </summary>
    /// <param name="type">消息类别</param>
    public delegate void EventMessageNotify(MessageType type);
}
