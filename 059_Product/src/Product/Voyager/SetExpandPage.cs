using System;

namespace Product.Voyager
{
    /// <summary>
    /// 被展开的页面需要实现该接口（该主要是SubMarketPage 需要）
    /// </summary>
    public interface SetExpandPage
    {
        // 主页面的名称。
        String PageName { get; set; }

        
    }
}
