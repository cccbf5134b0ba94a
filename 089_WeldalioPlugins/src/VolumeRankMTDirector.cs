using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using Weldalio.Plugin.Interface;
using Weldalio.LayoutManager;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.Api.Quotes;

namespace Weldalio.Plugins
{
	/// <summary>
	/// Summary Rank MT Director
	/// </summary>
	public class VolumeRankMTDirector : PluginDirectorBase
	{
		private IEnvironment _environment;

		public override IEnvironment Environment
		{
			get
			{
				// Created on first access; reading FriendlyName is enough to create it.
				if (_environment == null)
					_environment = new SummaryRankMTEnvironment();

				return _environment;
			}
		}

		public override string PluginID
		{
			get { return "VolumeRankMT"; }
		}

		public override string FriendlyName
		{
			get { return Environment["VolumeRankName"]; }
		}

		public override object DisplayIcon
		{
			get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.SummaryRankMT");  }
		}

		public override PluginSize DefaultSize
		{
			get
			{
				return new PluginSize(250, 550);
			}
		}

		public override string CopyrightText
		{
			get { return PluginHelps.CopyrightText; }
		}
		public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
		{

			// A new column object is built on every call, so each plugin instance owns its own
			// column. The column shows the same field the list is sorted by, so the ranked value
			// is visible in the list.
			var args = new SimpleSummaryRankArgs()
			{
				Director = director,
				SortField = QuoteFields.transaction_amount,
				SortOrder = SortOrder.Descending,
				SpecialColumn =new RankDataColumn("Volume", typeof(SecurityRankItemDataValue))
                {
					Name="成交额",
					Field= QuoteFields.transaction_amount,
                    TextAlignment = TextAlignment.Right,
                    Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right
                }
			};
			return new SimpleSummaryRankPlugin(args);
		}


		/// <summary>
		/// Builds the same arguments as the one-argument overload and returns the same kind of
		/// plugin.
		/// </summary>
		public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
		{
			var args = new SimpleSummaryRankArgs()
			{
				Director = director,
				SortField = QuoteFields.transaction_amount,
				SortOrder = SortOrder.Descending,
				SpecialColumn = new RankDataColumn("Volume", typeof(SecurityRankItemDataValue))
				{
					Name = "成交额",
					Field = QuoteFields.transaction_amount,
					TextAlignment = TextAlignment.Right,
					Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
					HeaderHoizontalAlignment = HorizontalAlignment.Right
				}
			};
			return new SimpleSummaryRankPlugin(args);
		}
	}
}
