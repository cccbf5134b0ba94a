/*
 * Registers the widget as an exportable viewable module under InternalKeys.HkWidthHs; each
 * CreateWidget call builds a new HkWidthHsWidget bound to this module.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;

namespace Module.HkWidthHs {
	[Export(typeof(ViewableModule))]
	public class HkWidthHsModule : ViewableModule {
		public HkWidthHsModule() {

		}

		public override ModuleKey key {
			get { return InternalKeys.HkWidthHs; }
		}

		public override Widget CreateWidget() {
			var widget = new HkWidthHsWidget(this);
			return widget;
		}

	}
}
