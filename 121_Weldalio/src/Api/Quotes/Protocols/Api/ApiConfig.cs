/*
 * Holds the API entries read from XML, each with a name, a Guid and protocol nodes, and builds a
 * Guid-keyed lookup of them. LoadMap must run after deserialization, because ApiInfoMap stays null
 * until then. ApiDictionary indexes dispatchers by name.
 */
using Weldalio.Core.Interfaces.Dispatcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api;

[XmlRoot("Weldalio")]
public class ApiConfig
{
    [XmlElement("Api")]
    public List<ApiInfo> ApiList { get; set; }

    [XmlIgnore]
    private Dictionary<Guid, ApiInfo> _apiInfoMap { get; set; }

    [XmlIgnore]
    public Dictionary<Guid, ApiInfo> ApiInfoMap => _apiInfoMap;

    public void LoadMap()
    {
        // ToDictionary throws on two entries sharing an Id, and it also throws when ApiList is
        // null.
        _apiInfoMap = ApiList.ToDictionary(x => x.Id);
    }
}

internal class ApiDictionary : Dictionary<string, IDataDispatcher>
{
    public ApiDictionary(List<IDataDispatcher> dataDispatchers)
    {
        dataDispatchers.ForEach(da =>
        {
            // The indexer assignment means a later dispatcher with the same Name replaces the
            // earlier one instead of throwing.
            this[da.Name] = da;
        });
    }
}

public class ApiInfo
{
    [XmlAttribute("Name")]
    public string Name { get; set; }

    [XmlAttribute("Id")]
    public Guid Id { get; set; }

    [XmlElement("Protocol")]
    public List<ProtocolNode> ProtocolList { get; set; }
}
