namespace Weldalio.Screenshot.Interface
{
    /// <summary>
    /// Where the screenshot tool reports its usage statistics.
    /// </summary>
    public interface IBratenorSender
    {
        void SendActionNew(int id, params string[] action_name);
    }

    /// <summary>
    /// Where the screenshot tool writes its log.
    /// </summary>
    public interface IHSLogger
    {
        void Error(string content);

        void Info(string content);
    }
}
