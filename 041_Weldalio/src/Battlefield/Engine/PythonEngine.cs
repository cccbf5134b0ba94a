/*
 * Holds one IronPython engine, created once by the static constructor, and lets the rest of the
 * assembly create scopes, build script sources and run code strings on it.
 */
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

namespace Battlefield.Engine
{
   internal static class PythonEngine
   {
      static PythonEngine()
      {
         ScriptEngine = Python.CreateEngine();
      }
      internal static ScriptScope CreateScope()
      {
         return ScriptEngine.CreateScope();
      }
      internal static ScriptSource CreateScriptSourceFromString(string code_string)
      {
         return ScriptEngine.CreateScriptSourceFromString(code_string);
      }
      /// <summary>
      /// Variables that the code defines remain in the given scope after the call.
      /// </summary>
      internal static object Execute(string code_string,
         ScriptScope scope)
      {
         return ScriptEngine.Execute(code_string, scope);
      }

      static ScriptEngine ScriptEngine { get;}
   }
}
