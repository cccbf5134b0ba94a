/*
 * Holds a service reply: error code, message and raw result text.
 */
namespace Weldalio.Util;

public class FuturesResponse
{
    public int errorcode
    {
        get;
        set;
    }

    public string errormsg
    {
        get;
        set;
    }

    public string result
    {
        get;
        set;
    }
}
