using System.Data;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The formula editor a script pack reports to: whether its run button started the run, the
    /// result of plotting the script, and the table of a test run.
    /// </summary>
    public interface IFuncEditor
    {
        bool IsBtnClick { get; set; }

        void HandlePlotResult(bool isSuccess, string errMessage, int errorLineNumber);

        void UpdateTestState(DataTable data_table);
    }
}
