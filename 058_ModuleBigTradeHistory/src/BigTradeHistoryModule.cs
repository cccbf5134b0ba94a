/*
 * Three viewable modules that MEF can find through their Export attributes. Each one returns its
 * own key from InternalKeys and builds its matching widget in CreateWidget, passing itself to the
 * widget.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.BigTradeHistory {
	[Export(typeof(ViewableModule))]
	public class BigTradeHistoryModule : ViewableModule {
		public BigTradeHistoryModule () { }

		public override ModuleKey key {
			get { return InternalKeys.BigTradeHistory; }
		}

		public override Widget CreateWidget () {
			return new BigTradeHistoryWidget (this);
		}
	}

	[Export(typeof(ViewableModule))]
	public class SingleBigTradeHistoryModule : ViewableModule {
		public SingleBigTradeHistoryModule () { }

		public override ModuleKey key {
			get { return InternalKeys.SingleBigTradeHistory; }
		}

		public override Widget CreateWidget () {
			return new SingleBigTradeHistoryWidget (this);
		}
	}

	/// <summary>
	/// This class has no explicit constructor, so it uses the implicit parameterless one.
	/// </summary>
	[Export(typeof(ViewableModule))]
	public class Level2BigTradeHistoryModule : ViewableModule {
		public override ModuleKey key {
			get { return InternalKeys.Level2BigTradeHistory; }
		}

		public override Widget CreateWidget () {
			return new Level2BigTradeHistoryWidget (this);
		}
	}
}
