/*
 * On/off switch that starts enabled and raises SwitchChanged with the new value only when the
 * setting actually changes; assigning the current value raises nothing.
 */
using System;

namespace Product.B2B
{
    public class WatchListDynamicConfig
    {
        public event Action<bool> SwitchChanged;

        private bool enabled = true;
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if(enabled != value)
                {
                    enabled = value;
                    SwitchChanged?.Invoke(value);
                }
            }
        }
    }
}
