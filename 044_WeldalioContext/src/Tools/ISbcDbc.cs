/*
 * Checks whether text is SBC or DBC and converts strings to either form.
 */
namespace Weldalio.Context.Tools
{
    public interface ISbcDbc : IWeldalioInterface
    {
        bool IsSBC(string checkString);

        bool IsDBC(string checkString);

        string ToSBC(string input);

        string ToDBC(string input);
    }
}
