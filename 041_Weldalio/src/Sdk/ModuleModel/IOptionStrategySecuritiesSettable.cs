using System.Collections.Generic;
using Weldalio.Interface;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// An option-strategy widget: it is handed the strategy and the chosen option legs, and reloads
    /// when the choice changes (the option board's strategy widgets implement it).
    /// </summary>
    public interface IOptionStrategySecuritiesSettable
    {
        void ChangeOptionStrategy(Weldalio.Interface.OptionStrategy strategy);

        void ChangeSelectedModelList(List<OptionStrategySelectModel> selectModelList);

        void CancleOrChangeSelectedMoedl();
    }
}
