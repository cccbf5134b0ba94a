using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 帮助函数
    /// </summary>
    public interface IHelpers: IWeldalioInterface
    {
        /// <summary>
        /// 计算是否涨跌停
        /// </summary>
        /// <param name="value"></param>
        /// <param name="upperlim"></param>
        /// <param name="lowerlim"></param>
        /// <returns></returns>
        bool IsLimitUpOrLimitDown(Security se,double value,double upperlim,double lowerlim);

        /// <summary>
        /// 设置高度，字体适配设置，不同系统字体可以自动适配高度
        /// </summary>
        int SetHeight(string fontkey, int marginValue);

        /// <summary>
        /// 在UI线程异步执行业务逻辑
        /// BeginInvoke比Invoke调用的性能要好一些，因为它不要求操作在UI线程完成之前就返回。
        /// performance is better than Invoke()
        /// </summary>
        /// <param name="steps"></param>
        /// <param name="action"></param>
        void LoopAction(int steps, Action action);

        /// <summary>
        /// 是否输入条件符合板块名中的条件
        /// </summary>
        /// <param name="pinyin_headers">把输入框输入的条件经过拼音齐头音匹配找到的数据，后续逻辑查找芝麻开门（stock_sixty_blocks_turnover_gtsh）等url为这种数据</param>
        /// <param name="all_block_chinese_names">所有板块名称区分中英文</param>
        /// <returns></returns>
        public bool SearchBlockNameByPinyin(string pinyin_headers, string all_block_chinese_names);

        /// <summary>
        /// 某只支持用自选股颜色覆盖主题色的函数用于某处自选股颜色对应的资源词典
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public string GetSelfStockBrushColorKey(Weldalio.Core.Security security);

        /// <summary>
        /// Same signature as GetSelfStockBrushColorKey; the two differ only inside their
        /// implementations.
        /// </summary>
        public string GetSelfStockBrushColorKeyNoCheck(Weldalio.Core.Security security);

        /// <summary>
        /// 显示意见反馈窗口
        /// </summary>
        public System.Windows.Window ShowFeedbackWindow();

        /// <summary>
        /// 用于在微信的主页出现时，让微信自动回复“绑定微信”。
        /// </summary>
        void WeChatReg();

        /// <summary>
        /// 打开一个网页窗口
        /// </summary>
        /// <param name="url">网页地址</param>
        /// <param name="title">窗口标题</param>
        /// <param name="width">窗口宽度</param>
        /// <param name="height">窗口高度</param>
        void OpenWebWindow(string url, string title, int width, int height);

        /// <summary>
        /// 根据文件名获取UI纯色图片
        /// </summary>
        /// <param name="path">文件名</param>
        /// <returns></returns>
        System.Windows.Controls.Image GetResImage(string path);

        /// <summary>
        /// Takes a full path, while GetResImage above takes only a file name.
        /// </summary>
        System.Windows.Controls.Image GetExitResImage(string imgNameFullPath);

        /// <summary>
        /// 弹框提示警告信息
        /// </summary>
        /// <param name="MessageString"></param>
        /// <param name="MessageTitle"></param>
        void ShowWaringMessageBox(string MessageString, string MessageTitle);

        /// <summary>
        /// 匿名用户提示框
        /// </summary>
        System.Nullable<bool> ShowGuestUserMessageBox(double width,double height);

        /// <summary>
        /// 根据code获取Security对象
        /// </summary>
        /// <param name="MainOldId">电信或联通或移动</param>
        /// <param name="code">证券code</param>
        /// <returns></returns>
        Task<Weldalio.Core.Security> GetSecurityAsync(uint MainOldId, string code);

        /// <summary>
        /// 获取主产品周期列表
        /// </summary>
        /// <param name="is_with_day">true:包含日 false:不包含日，在股票代码右键菜单中使用</param>
        /// <returns></returns>
        List<Weldalio.Core.Period> GetShowPeriods(bool is_with_day);

        /// <summary>
        /// 获取所有周期
        /// </summary>
        /// <param name="isWithDay">是否包含日</param>
        /// <param name="isWithSecond">是否包含秒</param>
        /// <returns></returns>
        List<Weldalio.Core.Period> GetAllPeiods(bool isWithDay, bool isWithSecond=true);

        /// <summary>
        /// 根据序号排序周期列表
        /// </summary>
        /// <param name="list_period"></param>
        /// <returns></returns>
        List<Weldalio.Core.Period> SortListPeriod(List<Weldalio.Core.Period> list_period);

        /// <summary>
        /// 得到新股说明标记
        /// </summary>
        /// <param name="sign"></param>
        /// <returns></returns>
        string GetNewListingSignText(string sign);

        /// <summary>
        /// 获得时间转换参数
        /// </summary>
        /// <param name="sourceSecurity"></param>
        /// <param name="showExchangeTime"></param>
        /// <param name="targetSecurity"></param>
        /// <returns></returns>
        Core.ConvertTimeArg GetTimeConvertArg(Core.Security sourceSecurity, bool showExchangeTime, Core.Security targetSecurity);

        /// <summary>
        /// 根据不同股票或不同精度转换为对应的文本
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="unit_scale"></param>
        /// <param name="max"></param>
        /// <param name="format"></param>
        /// <param name="ShowUnit"></param>
        /// <returns></returns>
        string ConverVolumeToString(double volume, double unit_scale, double max, string format, bool ShowUnit);

        /// <summary>
        /// 自定义标题的宽度检查是否有非字母数字和非中文和非括号的标题名称。
        /// </summary>
        int GetTextLength(string text);
    }
}
