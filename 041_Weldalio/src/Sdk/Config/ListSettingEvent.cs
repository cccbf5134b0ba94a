/*
 * Event payload for list setting changes: the fields, the change type and a restore-default flag.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Config;

public class ListSettingEvent
{
    public bool RestoreDefault { get; set; }
    public List<Field> ListField { get; set; }
    public ListSettingChangeType ChangeType { get; set; }
}
