/*
 * Module tied to the AchievementExpectedIncreaselPool widget key; each CreateWidget call returns a
 * new AchievementExpectedIncreaselPoolWidget owned by this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets {
	public class AchievementExpectedIncreaselModule : ViewableModule {

		public override string WidgetKey => WidgetKeys.AchievementExpectedIncreaselPool;

		public AchievementExpectedIncreaselModule() {
		}

		public override Widget CreateWidget() {
			return new AchievementExpectedIncreaselPoolWidget(this);
		}
	}
}
