namespace Weldalio.Core {
    /// <summary>
    /// Both lists are created empty at construction, so consumers can iterate them without null
    /// checks.
    /// </summary>
    public class SelfStockSecuritiesDataPack {
        public System.Collections.Generic.List<string> AddSecurities = new System.Collections.Generic.List<string>();

        public System.Collections.Generic.List<string> DelSecurities = new System.Collections.Generic.List<string>();
    }
}
