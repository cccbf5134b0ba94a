namespace Weldalio.Context
{
    /// <summary>
    /// 日志输出接口；
    /// 
    /// 日志用法：
    /// 尽量减少不必要的日志输出以避免垃圾信息占满全部日志空间
    /// 多去查找程序有没有异常，可以报出异常就报出异常，不要将过程里的异常吞掉或者轻易忽略了
    /// 类名+函数名+错误信息，便于后续查找
    /// 注意日志格式，请用程序的编程位置进行日志报错，直接进行日志的拷贝黏贴动作(虽然也不容易错，但是后续容易出错，且日志的行数容易对不上)
    /// 
    /// </summary>
    public interface ILogger : IWeldalioInterface
    {
        /// <summary>
        /// 输出Debug日志
        /// </summary>
        /// <param name="content">内容</param>
        void Debug(string content);

        /// <summary>
        /// 输出Prompt级别日志
        /// </summary>
        void Prompt(string content);

        /// <summary>
        /// 输出Info级别日志
        /// </summary>
        void Info(string content);

        /// <summary>
        /// 输出Warning级别日志
        /// </summary>
        /// <param name="content">内容</param>
        void Warning(string content);

        /// <summary>
        /// 输出Error级别日志
        /// </summary>
        /// <param name="content">内容</param>
        void Error(string content);

        /// <summary>
        /// 输出Fatal级别日志
        /// </summary>
        /// <param name="content">内容</param>
        void Fatal(string content);

        /// <summary>
        /// 设置日志输出级别，小于该级别的日志则不输出
        /// </summary>
        /// <remarks>默认为Prompt级别</remarks>
        LoggerLevel LoggerLevel { get; set; }

        /// <summary>
        /// 注册日志输出器
        /// </summary>
        /// <param name="outputter"/>
        void RegisterOutputter(ILoggerOutputter outputter);

        /// <summary>
        /// 删除注册的输出器
        /// </summary>
        /// <param name="outputter">输出器</param>
        void UnRegisterOutputter(ILoggerOutputter outputter);
    }
}
