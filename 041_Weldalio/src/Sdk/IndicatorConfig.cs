using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The indicator registry, one per program. Only the members that built files read stand here:
    /// IndicatorKeyToPackName, each indicator key with the name of the pack that shows it (empty
    /// until the registry is filled), and the custom indicators by pack name.
    /// </summary>
    public sealed partial class IndicatorConfig
    {
        public static IndicatorConfig Instance { get; } = new IndicatorConfig();

        private IndicatorConfig()
        {
        }

        public Dictionary<string, string> IndicatorKeyToPackName { get; } = new Dictionary<string, string>();

        // The custom indicators by pack name: the user's own (IndicatorFileHelper fills it as it saves them) and the shipped ones.
        private readonly Dictionary<string, IndicatorModel> _userPackNameToIndicatorModel = new Dictionary<string, IndicatorModel>();

        public Dictionary<string, IndicatorModel> SystemMyLanguagePackNameToIndicatoModelDic { get; } = new Dictionary<string, IndicatorModel>();

        public Dictionary<string, IndicatorModel> GetAllUserPackNameToIndicatoModelDic()
        {
            return _userPackNameToIndicatorModel;
        }

        /// <summary>
        /// The custom indicator of this pack name, among the shipped ones or the user's own; null when
        /// there is none.
        /// </summary>
        public static IndicatorModel GetIndicatorModel(string packName, bool isSystem)
        {
            if (string.IsNullOrEmpty(packName))
                return null;
            var models = isSystem ? Instance.SystemMyLanguagePackNameToIndicatoModelDic : Instance._userPackNameToIndicatorModel;
            return models.TryGetValue(packName, out var model) ? model : null;
        }

        /// <summary>The user's own custom indicators.</summary>
        public static List<IndicatorModel> GetCustomIndicatorModels()
        {
            return new List<IndicatorModel>(Instance._userPackNameToIndicatorModel.Values);
        }
    }
}
