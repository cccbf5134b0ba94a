using System;
using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// 类似于多个窗口的形式进行显示的全屏页面，后续要使用页面跳转需要遵循该接口
    /// </summary>
    public interface IPageScreen
    {
        /// <summary>
        /// 屏幕的名称
        /// </summary>
        string ScreenName { get; set; }

        /// <summary>
        /// 跳转页面
        /// </summary>
        /// <param name="pageLocation">页面描述</param>
        /// <param name="param">传递的参数，用于自定义的传递参数</param>
        /// <returns>返回是否统一跳转目的页面</returns>
        /// <remarks>如果返回true则表示能够统一跳转处目的页面,则不用监听对应的PrePageChanged和PageChanged函数了</remarks>
        bool GotoPage(PageLocation pageLocation, Dictionary<string,object> param);

        /// <summary>
        /// 切换页面通知
        /// </summary>
        /// <remarks>用于当页面存在交易和普通两种形式是发送的通知，内部实现的事件执行根据具体的表现来</remarks>
        event Action<PageLocation, Dictionary<string, object>> PrePageChanged;

        /// <summary>
        /// 切换页面通知
        /// </summary>
        event Action<PageLocation, Dictionary<string, object>> PageChanged;

        /// <summary>
        /// 获取当前页面的标志
        /// </summary>
        string CurrentPage { get; }

        /// <summary>
        /// 设置goto page过滤器
        /// </summary>
        /// <param name="Filter">过滤器，函数接收参数分别为：当前屏幕实例，将要跳转的页面，传递参数，返回值表示过滤操作之后应该继续还是丢掉</param>
        void AddGoToPageFilter(Func<IPageScreen, PageLocation, Dictionary<string, object>, bool> Filter);

        /// <summary>
        /// 关闭屏幕
        /// </summary>
        void Close();

        /// <summary>
        /// 全屏代码开始关闭
        /// </summary>
        event Action PreClose;

        /// <summary>
        /// 全屏代码完成关闭
        /// </summary>
        event Action Closed;
    }
}
