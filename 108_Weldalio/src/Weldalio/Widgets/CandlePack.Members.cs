// Members of the candle pack that its partials call.
namespace Weldalio.Widgets
{
    public sealed partial class CandlePack
    {
        /// <summary>
        /// The overlays' reload under the older loader's name and argument order (051's
        /// load_all_over_lap(is_reload, is_Add)), which the partials call with the push flag between:
        /// this generation's request_over_lap_candle clears the overlays (not on a push), reads the
        /// saved list and asks for each one over the main series' dates.
        /// </summary>
        public void load_all_over_lap(bool is_reload, bool is_push = false, bool is_Add = false)
        {
            request_over_lap_candle(is_Add, is_push, is_reload);
        }
    }
}
