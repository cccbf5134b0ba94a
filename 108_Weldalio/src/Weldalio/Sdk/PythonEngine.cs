/*
 * Hosts one lazily created IronPython runtime for the process, reached through the static instance
 * property. The constructor creates the runtime, takes its Python engine, adds the application's
 * modules\python folder to the import search paths and then runs a script source in a new scope.
 * Callers use the public runtime and engine fields once instance has built them.
 */
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System;

namespace Weldalio.Sdk
{
    public class PythonEngine
    {
        private static PythonEngine _instance;
        public static PythonEngine instance { 
            get {
                // The engine is built on the first read of instance, and every later read returns
                // that same object.
                if (_instance == null)
                {
                    _instance = new PythonEngine();
                }
                return _instance;
            }
        }

        public ScriptRuntime pyRuntime;
        public ScriptEngine python_engine;
        public bool is_init;
        public PythonEngine()
        {
            this.pyRuntime = Python.CreateRuntime();
            this.python_engine = pyRuntime.GetEngine("python");
            var scope = python_engine.CreateScope();
            var paths = python_engine.GetSearchPaths();
            // The folder is resolved against the application's base directory, so modules placed
            // there can be imported by name from any script run on this engine.
            paths.Add(AppDomain.CurrentDomain.BaseDirectory + "modules\\python");
            python_engine.SetSearchPaths(paths);
            string code = "";
            var source = python_engine.CreateScriptSourceFromString(code);
            source.Execute<string>(scope);
        }
    }
}
