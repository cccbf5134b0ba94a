/*
 * Loads keyboard shortcuts from a JSON file embedded in the assembly into the inherited
 * _dicKeysToFunctionName map when Initialize runs. Each entry maps a key made of a modifier code
 * and a key name to an action name.
 */
using Weldalio.Table.Infrastructure;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Input;
using System.Windows;

namespace Weldalio.Table
{
	/// <summary>
	/// Gestiona los eventos de teclado de la tabla
	/// </summary>
	internal class KeyBoardManager : KeyBoardManagerBase
	{

		#region Constants

		#endregion

		#region Variables

		#endregion

		#region Attributes

		#endregion

		#region Constructors
		public KeyBoardManager()
		{


		}

		#endregion

		#region Properties

		#endregion

		#region Methods

		/// <summary>
		/// Carga los atajos de teclas de usuario
		/// </summary>
		private void LoadKeysConfig()
		{
			// If no embedded resource has this exact name, the stream is null and the method
			// returns with the map unchanged.
			string nameConfigResource = "Weldalio.Table.Modules.Quotation.Internal.UI.Configurations.ShortKeys.GeneralKeysConfig.json";
			using (Stream stream = typeof(KeyBoardManager).Assembly.GetManifestResourceStream(nameConfigResource))
			{
				if (stream == null)
					return;
				using (StreamReader reader = new StreamReader(stream))
				{
					var fileContent = reader.ReadToEnd();
					dynamic configResult = JsonConvert.DeserializeObject(fileContent);
					foreach (var shortkey in configResult.Shortcuts)
					{
						string control = shortkey.Control;
						string key = shortkey.Key;
						string action = shortkey.Action;
						string[] controlKeys = control.Split('+');
						// Modifier weights are Alt=1, Ctrl=2 and Shift=4, so each combination sums
						// to its own code. For example, "Ctrl+Shift" gives 6, and key "S" becomes
						// "6|S". Unrecognised tokens add nothing.
						int numModFunct = 0;
						foreach (string strFunc in controlKeys)
						{
							if (strFunc == "Ctrl")
								numModFunct += 2;
							else if (strFunc == "Alt")
								numModFunct += 1;
							else if (strFunc == "Shift")
								numModFunct += 4;
						}
						// The indexer overwrites, so a later shortcut with the same modifiers and
						// key replaces an earlier one.
						_dicKeysToFunctionName[$"{numModFunct}|{key}"] = action;

						// The optional Key1 binds a second key to the same action with the same
						// modifiers.
						if (shortkey.Key1 != null)
						{
							string key1 = shortkey.Key1;
							_dicKeysToFunctionName[$"{numModFunct}|{key1}"] = action;
						}
					}
				}
			}
		}

		/// <summary>
		/// Inicializa la clase gestora de teclado
		/// </summary>
		internal override void Initialize()
		{
			LoadKeysConfig();
		}
		#endregion

	}
}
