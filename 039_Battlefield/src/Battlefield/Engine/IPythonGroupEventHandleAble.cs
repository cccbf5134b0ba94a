/*
 * Contract exposing a list of event keys and a group event config string.
 */
using System.Collections.Generic;

namespace Battlefield.Engine
{
    public interface IPythonGroupEventHandleAble
    {
        List<string> GetEventKeys();
        string GetGroupEventConfig(); 
    }
}
