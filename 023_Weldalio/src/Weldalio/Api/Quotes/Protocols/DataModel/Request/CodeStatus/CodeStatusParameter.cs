/*
 * Request parameters for a code status query. The V4 subclass adds only the attributes that tag it
 * for the V4 protocol.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.CodeStatus
{
    class CodeStatusParameter : ICodeParameters
    {

        /// <summary>
        /// The securities are written under the code_list key.
        /// </summary>
        [ProtocolCodeListV4Attribute("code_list")]
        public IReadOnlyCollection<Security> Securities { get; set; }
    }

    [Protocol("V4")]
    [ProtocolJsonGMSReq("code_status")]
    class CodeStatusParameterV4 : CodeStatusParameter
    {

    }
}
