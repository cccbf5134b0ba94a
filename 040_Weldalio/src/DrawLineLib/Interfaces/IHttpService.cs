namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 画线云同步请求的监测：宿主程序登记每次请求的开始、耗时、超时与失败
    /// </summary>
    public interface IHttpService
    {
        string ConvertUrl(string url);
        void OnRequest(string url);
        void OnRequestOK(string url, int elapsedMilliseconds);
        void OnRequestTimeout(string url, string code, string message);
        void OnRequestError(string url, string code, string message);
    }
}
