using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    /// <summary>
    /// One table command (a menu item's or a key's action) that modules register with
    /// TableCommandFunctionManager under FunctionName; the table invokes it by that name with its
    /// selection and view, plus any extra arguments of the caller.
    /// </summary>
    public interface ICommandFunctionStrategy
    {
        string FunctionName { get; }

        Task Execute(TableFunctionParameter parameters, params object[] extendParamters);
    }
}
