namespace Weldalio.Interface.FuturePro
{
    /// <summary>
    /// The index group of a futures window's bottom bar, kept per window (BottomIndexConfig): the
    /// A group's slots by index, how many of them show, and the default document.
    /// </summary>
    public interface IIndexConfig
    {
        void Greate_Default_Doc();

        void SetA_One_Group(string security_code, string security_market, string security_name, string WhereFrom, int index);

        string GetAGoupCount();

        bool SetAGoupCount(string value);

        Weldalio.Sdk.SecurityInformation GetSecurityInformation(int index);
    }
}
