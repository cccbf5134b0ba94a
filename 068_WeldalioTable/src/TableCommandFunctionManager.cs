/*
 * Keeps a static map from function name to strategy. Modules register strategies, and
 * InvokeFunction finds one by name and awaits it. Missing functions and failures are logged, not
 * thrown.
 */
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Context;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Table
{
	/// <summary>
	/// Estático para recoger las acciones registradas de los módulos
	/// </summary>
	static class TableCommandFunctionManager
	{
		static Dictionary<string, ICommandFunctionStrategy> _functionMap = new Dictionary<string, ICommandFunctionStrategy>();

		public static void RegisterFunction(ICommandFunctionStrategy strategy)
		{
			// Registering a strategy under a name that is already present replaces the earlier
			// one.
			_functionMap[strategy.FunctionName] = strategy;
		}

		/// <summary>
		/// Invoca una función registrada
		/// </summary>
		/// <param name="functionName">Nombre de la función</param>
		public static async Task InvokeFunction(string functionName, TableFunctionParameter parameter, params object[] args)
		{
			if (_functionMap.TryGetValue(functionName, out var strategy))
			{
				// Exceptions from Execute are caught and logged as errors, so awaiting
				// InvokeFunction completes normally. If no logger is available, the failure is
				// dropped silently.
				try
				{
					await strategy.Execute(parameter, args);
				}
				catch (Exception ex)
				{
					var logger = TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
					logger?.Error($"WeldalioTable: Unable to execute function '{functionName}'\n{ex}");
				}
			}
			else
			{
				// An unknown function name only logs a warning. Nothing is executed.
				var logger = TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
				logger?.Warning("WeldalioTable: Method '" + functionName + "' not found.");

			}
		}
	}
}
