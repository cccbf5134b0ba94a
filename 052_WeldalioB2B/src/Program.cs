/*
 * Starts a product chosen at run time: a string resource of the running executable is looked up in
 * AppList to get a class name in Products\Product.B2B.dll, whose public static RunInstance method
 * is then called. A resolve handler registered first finds CefSharp assemblies in a sibling cef
 * folder. Any failure while finding the entry point shows a modal error window instead, and no
 * product runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.B2B
{
	class Program
	{
		/// <summary>
		/// WPF windows need a single-threaded apartment, so the error dialog depends on this
		/// attribute.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			// Load our strings....
			string instancingAssembly = "Products\\Product.B2B.dll";
			string instancingMethod = "RunInstance";
			// Assigned only when the whole lookup chain succeeds, so it is still null on every
			// failure path.
			MethodInfo mainEntry = null;
			// Registered before the product assembly loads, so that assembly's CefSharp references
			// can be resolved.
			AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
			try
			{
				// A key missing from AppList throws KeyNotFoundException and ends in the catch.
				string prodFilePlainString = LoadStringResource(3000);
				string prodClassName = AppList[prodFilePlainString];

				// The path is relative to the executable's folder; for example, an executable in
				// C:\App loads C:\App\Products\Product.B2B.dll. An unknown class makes GetType
				// return null, and the GetMethod call then throws into the catch.
				mainEntry = Assembly
					.LoadFile(Path.Combine(Path.GetDirectoryName(
						Assembly.GetEntryAssembly().Location), instancingAssembly))
					.GetType(prodClassName)
					.GetMethod(instancingMethod, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
				// GetMethod returns null rather than throwing when the method is absent.
				if (mainEntry == null)
					throw new MissingMethodException(prodClassName, instancingMethod);

			}
			catch
			{
				TextBlock messageLabel = new TextBlock()
				{
					Margin = new Thickness(32),
					Text = "The application cannot start. Please download and re-install it again."
				};

				Button urlButton = new Button()
				{
					BorderBrush = Brushes.Cyan,
					Background = Brushes.Black,
					Foreground = Brushes.White,
					Margin = new Thickness(32),
					Content = "Download Full Installer"
				};

				StackPanel panel = new StackPanel()
				{
					Margin = new Thickness(32),
					Orientation = Orientation.Vertical,
					Children = { messageLabel, urlButton }
				};

				Window window = new Window()
				{
					Foreground = Brushes.White,
					Background = Brushes.Black,
					ResizeMode = ResizeMode.NoResize,
					SizeToContent = SizeToContent.WidthAndHeight,
					Content = panel
				};

				// Blocks until the window closes; mainEntry is null here, so nothing runs
				// afterwards.
				window.ShowDialog();
			}

			// A null target and null arguments suit only a static method with no parameters.
			mainEntry?.Invoke(null, null);
		}

		private static string LoadStringResource(int id)
			=> ResourceUtil.GetStringResource(Assembly.GetEntryAssembly().Location, (ushort)id);

		static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
		{
			// For other names, returning null leaves normal resolution to fail as usual.
			if (args.Name.StartsWith("CefSharp"))
			{
				AssemblyName name = new AssemblyName(args.Name);
				// Only the simple name is kept, e.g. "CefSharp.Core, Version=..., Culture=neutral"
				// becomes "CefSharp.Core.dll".
				string resolvedName = $"{name.Name}.dll";

				string sb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\cef", resolvedName);
				if (!File.Exists(sb))
					return null;

				return Assembly.LoadFile(sb);
			}

			return null;
		}

		// key = prodId; value = product.B2B.???.ApplicationSpecial
		public static Dictionary<string, string> AppList { get; } = new Dictionary<string, string>()
		{
			{ "DBC0060BD6E943BC80A50CD9698FF70E", "Product.B2B.ZalvoVel.ApplicationSpecial" },
			{ "93FC9D0B503D47DC9D08301355862963", "Product.B2B.LorveRel.ApplicationSpecial" },
			{ "01C0C3883E6F477384DC8F37E912E860", "Product.B2B.TalmeTia.ApplicationSpecial" },
			{ "9BF1BBAD2F1B42918820ECB794D8C091", "Product.B2B.GarleVo.ApplicationSpecial" },
			{ "B23168ADA8084FBD97E2FEA039E6138D", "Product.B2B.NormeVik.ApplicationSpecial" },
			{ "0BA8EA6154D84497946B8344C059D6AC", "Product.B2B.MelleTor.ApplicationSpecial" },
			{ "D3516CA71FAA45E2ACEDE9F99D5182A3", "Product.B2B.RentaDex.ApplicationSpecial" },
			{ "EBD5325D8A9D4B9EA6A91036436876BD", "Product.B2B.TorlaRio.ApplicationSpecial" },
			{ "F373573D37ED44019628E273736F6ECB", "Product.B2B.JalbeRio.ApplicationSpecial" },
			{ "55E4347B8663473CAC90C1D99528C1F0", "Product.B2B.DormeRen.ApplicationSpecial" },
			{ "A9DBC66C48A54C03ABD557F2CFB063C7", "Product.B2B.RalriVik.ApplicationSpecial" },
			{ "E092CD2CB74A407E9043C732864E68EE", "Product.B2B.ZenriZo.ApplicationSpecial" },
			{ "CB8A581049E9493EA11DBD273C026126", "Product.B2B.RalvoVio.ApplicationSpecial" },
			{ "7630DA69057B4DE387AC09FF96195E98", "Product.B2B.LorroZa.ApplicationSpecial" },
			{ "7A3F4D4F70454E74847A78FBC3182CA2", "Product.B2B.EvreRix.ApplicationSpecial" },
			{ "43BFAE1D4C2C49E0A52880CCA3F3381B", "Product.B2B.ZalmeVo.ApplicationSpecial" },
			{ "52F204F4FA4A468EBEA38676938555F8", "Product.B2B.CyraRio.ApplicationSpecial" },
			{ "AC7860362CB14D2FA21ED1F73CB94046", "Product.B2B.SyriTro.ApplicationSpecial" },
			{ "F139DF5EC5BB4727B0F938F2A3F1CDD7", "Product.B2B.TorbeVel.ApplicationSpecial" },
			{ "503AC0FF246A464D8F08AA49D25831A6", "Product.B2B.QuameNo.ApplicationSpecial" },
			{ "38A87BE7A8B640E6B9812C81C80D9A62", "Product.B2B.SydeNo.ApplicationSpecial" },
			{ "73A932DC4DEA4272833B1B4A8B0DB70C", "Product.B2B.ZalvoTro.ApplicationSpecial" },
			{ "B455BFC1D3444FAE8A66200D25160D6F", "Product.B2B.CyriVio.ApplicationSpecial" },
			{ "B90A11032E5044A798E8023D2D0AEB22", "Product.B2B.FenviVio.ApplicationSpecial" },
			{ "697829FB72A34E5CB2D242B6EC0AB6D0", "Product.B2B.GaldaTia.ApplicationSpecial" },
			{ "D0D84B3843FF454BB2B61F2689FEADDD", "Product.B2B.VirtualTest.ApplicationSpecial" }
		};
	}
}
