namespace Flight.Base
{
    /// <summary>
    /// 接口调用结果：ErrorNo 为 0 表示成功，其余为错误码（-2 为等待超时）。
    /// </summary>
    public class ResultInfo
    {
        public ResultInfo() : this(0, "OK")
        {
        }

        public ResultInfo(int errorNo, string errorMsg)
        {
            ErrorNo = errorNo;
            ErrorMsg = errorMsg;
        }

        /// <summary>
        /// 错误码，0 表示成功
        /// </summary>
        public int ErrorNo { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 返回的数据
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 是否出错
        /// </summary>
        public bool IsError
        {
            get { return ErrorNo != 0; }
        }
    }

    /// <summary>
    /// 带数据的接口调用结果。Data 与基类的 Data 是同一份数据。
    /// </summary>
    public class ResultInfo<T> : ResultInfo
    {
        public ResultInfo()
        {
        }

        public ResultInfo(int errorNo, string errorMsg) : base(errorNo, errorMsg)
        {
        }

        public ResultInfo(int errorNo, string errorMsg, T data) : base(errorNo, errorMsg)
        {
            Data = data;
        }

        public new T Data
        {
            get { return base.Data is T value ? value : default(T); }
            set { base.Data = value; }
        }
    }
}
