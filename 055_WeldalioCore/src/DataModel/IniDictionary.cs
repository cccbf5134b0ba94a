using System.Collections.Generic;

namespace Weldalio.Core.DataModel
{
    /// <summary>
    /// convert string (multi-level) to dictionary
    /// <para>typical ini</para>
    /// CODE=
    /// <para>SECTION_NAME=</para>
    /// <para>key1=value1</para>
    /// <para>key2=value2</para>
    /// </summary>
    public class IniDictionary : Dictionary<string, IniSection>
    {
    }
    /// <summary>
    /// convert string (low-level) to dictionary
    /// <para>typical ini</para>
    /// SECTION_NAME=
    /// <para>key1=value1</para>
    /// <para>key2=value2</para>
    /// </summary>
    public class IniSection : Dictionary<string, string>
    {

    }
}
