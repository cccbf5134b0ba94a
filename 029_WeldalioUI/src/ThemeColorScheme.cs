/*
 * Wraps one color-theme ResourceDictionary, loaded from either a XAML file path or a URI, together
 * with its localized name read from that dictionary through Theme. Callers then change the
 * dictionary in place: they copy another key's brush color, replace a brush, set a Color, or
 * rebuild the red and green brush scales for a color mode. Clone reloads a fresh dictionary from
 * the same source.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI
{
	public class ThemeColorScheme
	{
		/// <summary>
		/// Only the URI constructor sets this. Whether it is present decides which source Clone
		/// reloads from.
		/// </summary>
		internal Uri ColorUri { get; private set; }
		private readonly string _xamlPath;
		public MuiString2 UniqueName { get; private set; }
		public ResourceDictionary ResourceDictionary { get; private set; }
		internal ThemeColorScheme(string xaml_path)
		{
			_xamlPath = xaml_path;
			ResourceDictionary = Theme.LoadResourceDictionaryFromFile(xaml_path);
			UniqueName = Theme.LoadNamesFromResourceDictioanry(ResourceDictionary);
		}
		internal ThemeColorScheme(Uri uri)
		{
			ColorUri = uri;
			ResourceDictionary = Theme.LoadResourceDictionaryFromUri(uri);
			UniqueName = Theme.LoadNamesFromResourceDictioanry(ResourceDictionary);
		}
		internal ThemeColorScheme Clone()
		{
			// Reloads from the URI or the file path, so in-memory edits are not carried over.
			return ColorUri != null ? new ThemeColorScheme(ColorUri) : new ThemeColorScheme(_xamlPath);
		}

		//暂时用于链式数据颜色设置功能，该方法只影响资源，不存盘
		public void ModifyBrush(string brushkey,string Targetbrushkey)
		{
			// Copies only the Color into a new, unfrozen brush, so later edits to either key stay
			// independent. It throws if Targetbrushkey does not hold a SolidColorBrush.
			this.ResourceDictionary[brushkey] = new SolidColorBrush(
		   ((this.ResourceDictionary[Targetbrushkey]) as SolidColorBrush).Color);
		}

		public void ModifyBrush(string brushkey,SolidColorBrush TargetBrush)
		{
            // A null or empty key or a null brush is ignored without any effect.
            if (string.IsNullOrEmpty(brushkey) || TargetBrush == null)
            {
                return;
            }

            this.ResourceDictionary[brushkey] = TargetBrush;
		}

		public void ModifyColor(string ColorKey,Color TargetColor)
		{
			this.ResourceDictionary[ColorKey] = TargetColor;
		}

		public void SetColorMode(string mode)
		{
			// Drops the final character of BrushKeys.Red1 and Green1 to get key prefixes, and the
			// indices 1 to 10 are appended to them below.
			var red = BrushKeys.Red1.Substring(0, BrushKeys.Red1.Length - 1);
			var green = BrushKeys.Green1.Substring(0, BrushKeys.Green1.Length - 1);
			// Each mode rebinds the ten red and ten green brush keys to palette colors. The help
			// palette, swapped colors and straight colors are the three options, and an
			// unrecognized mode changes nothing.
			if(mode=="ColorHelpMode")
			{
				
				for (int i = 1; i <= 10; i++)
				{
					ResourceDictionary[$"{red}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.HelpRed{i}"]);
					ResourceDictionary[$"{green}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.HelpGreen{i}"]);
				}
				// Runs after the scales so that linked brushes copy the colors just assigned.
				// Every value key must already hold a SolidColorBrush.
				foreach (var item in BrushKeys.LinkBrushesDic)
				{
					ResourceDictionary[item.Key] = new SolidColorBrush((ResourceDictionary[item.Value] as SolidColorBrush).Color);
				}
			}
			else if(mode == "ColorGreenRiseRedFallMode")
			{
			
				for (int i = 1; i <= 10; i++)
				{
					// Swaps the palettes: red brush keys receive green colors and green brush keys
					// receive red colors.
					ResourceDictionary[$"{red}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.Green{i}"]);
					ResourceDictionary[$"{green}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.Red{i}"]);
				}
				foreach (var item in BrushKeys.LinkBrushesDic)
				{
					ResourceDictionary[item.Key] = new SolidColorBrush((ResourceDictionary[item.Value] as SolidColorBrush).Color);
				}

			}
			else if(mode == "ColorRedRiseGreenFallMode")
			{
			
				for (int i = 1; i <= 10; i++)
				{
					ResourceDictionary[$"{red}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.Red{i}"]);
					ResourceDictionary[$"{green}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.Green{i}"]);
				}
				foreach (var item in BrushKeys.LinkBrushesDic)
				{
					ResourceDictionary[item.Key] = new SolidColorBrush((ResourceDictionary[item.Value] as SolidColorBrush).Color);
				}

			}
		}
	}
}
