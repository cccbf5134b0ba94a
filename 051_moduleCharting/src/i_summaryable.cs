/*
 * Maps a mouse x position to an ordered list of labeled summary values.
 */
using System.Collections.Generic;

using Weldalio.Sdk;


namespace Module.Charting
{


    public interface i_summaryable
    {


        List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x);
    }
}
