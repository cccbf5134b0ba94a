namespace Weldalio.Widgets
{
    /// <summary>
    /// The candle zoom the quotation page keeps while it is locked (set by CandlePack's lock
    /// and unlock): the zoom step and the candle width and gap it gives. Widths of
    /// -1 mean unlocked, the state it starts in.
    /// </summary>
    public class lock_candle_zoom_info
    {
        public int config_index;
        /// <summary>Set when the lock was taken from the keyboard; the grids clear it.</summary>
        public bool is_key_raised;
        public double lock_candle_zoom_point_width = -1;
        public double lock_candle_zoom_internal_width = -1;

        public bool is_lock()
        {
            return lock_candle_zoom_point_width >= 0 && lock_candle_zoom_internal_width >= 0;
        }
    }
}
