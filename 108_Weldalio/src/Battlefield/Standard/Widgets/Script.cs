/*
 * Declares the types for chart scripting: a generator that returns a new, empty Series whatever
 * script it is given, and an API object that exposes three sub-APIs as read-only properties. Each
 * of the three sub-API classes declares no members.
 */
using System.Collections.Concurrent;
using System.Windows.Controls;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Runtime;
using Microsoft.Scripting.Hosting.Providers;
using IronPython;
using IronPython.Compiler;
using IronPython.Compiler.Ast;
using Microsoft.Scripting.Actions;



namespace Battlefield.Standard.Widgets
{
    public class ChartScript
    {
        public Series GenerateSeries(string script)
        {
            return new Series();
        }
    }

    public class ChartScriptApi
    {
        public FunctionApi Function
        {
            get;
        } = new FunctionApi();

        public DataApi Data
        {
            get;
        } = new DataApi();

        public VisualApi Visual
        {
            get;
        } = new VisualApi();
    }

    public class VisualApi
    {

    }
    
    public class DataApi
    {

    }

    public class FunctionApi
    {

    }
}
