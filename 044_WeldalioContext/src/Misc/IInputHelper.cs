namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Returns the corrected string; the pattern is passed with each call rather than stored.
    /// </summary>
    public interface IInputHelper : IWeldalioInterface
    {
        /// <summary>
        /// 输入纠正
        /// </summary>
        /// <param name="input"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        string InputCorrect(string input, string pattern);
    }
}
