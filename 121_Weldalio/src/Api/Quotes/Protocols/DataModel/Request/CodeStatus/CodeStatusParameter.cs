/*
 * Carries the securities whose code status is requested, tagged as the code_list entry.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.CodeStatus;

internal class CodeStatusParameter : ICodeParameters
{
    [ProtocolCodeListV4Attribute("code_list")]
    public IReadOnlyCollection<Security> Securities { get; set; }
}
