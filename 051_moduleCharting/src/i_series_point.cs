/*
 * Lets a series point carry any object set by its user.
 */
namespace Module.Charting
{
    public interface i_series_point
    {
        object user_data { get; set; }
    }
}
