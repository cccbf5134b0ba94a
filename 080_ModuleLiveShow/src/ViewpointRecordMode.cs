/*
 * Declares a two-value enum, Normal and Response, with no logic.
 */
namespace Module.LiveShow
{
    public enum ViewpointRecordMode
    {
        Normal,
        Response
    };
}
