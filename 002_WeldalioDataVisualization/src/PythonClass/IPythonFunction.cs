namespace Weldalio.DataVisualization.PythonClass
{
    /// <summary>
    /// What the script helpers Draw, Set and Fill call on the formula run that owns them: the line
    /// settings and drawings a script asks for. Both formula runs hand themselves to the helpers,
    /// 002's PythonFunction (the data handlers') and 108's (the chart's formula packs), whose members
    /// are the same.
    /// </summary>
    public interface IPythonFunction
    {
        void DrawDotRectangle(double value, double value2, int i, string color);
        void DrawLine(double value, int i, double value2, int j, string color);
        void DrawStickLine(double value1, double value2, double width, string color, int param, int i);
        void DrawText(double value, int i, string text, string color);
        void SetColor(string name, string Schemes, string color, int wid);
        void SetDemical(string name, string type);
        void SetLineType(string name, string type);
        void SetMax(string name, double value);
        void SetName(string name, string extra_name);
        void SetUnit(string name, string type);
        void SetWidth(string name, int width);
        void SetYa(string name, double value, int i);
    }
}
