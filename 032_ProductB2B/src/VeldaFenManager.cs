using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The in-quote trading's entry: its switch is on while the order client runs it (its start and close
    /// mode pushes set it).
    /// </summary>
    public static class VeldaFenManager
    {
        public static VeldaFenSwitcher Switcher { get; } = new VeldaFenSwitcher();
    }

    /// <summary>Whether the in-quote trading is on; a change is told to what is bound to it.</summary>
    public class VeldaFenSwitcher : NotifyPropertyChanged
    {
        private bool is_switch_on;

        public bool IsSwitchOn
        {
            get { return is_switch_on; }
            set { OnPropertyChanged(value, ref is_switch_on); }
        }
    }
}
