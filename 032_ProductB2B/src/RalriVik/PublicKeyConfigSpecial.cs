/*
 * Supplies this product's access key and public keys by overriding the base configuration.
 */
using Weldalio.Core;

namespace Product.B2B.RalriVik;

public class PublicKeyConfigSpecial : PublicKeysConfig
{
    /// <summary>
    /// Expression-bodied, so each read returns the same literal.
    /// </summary>
    public override string NewsAccessKey => "<NEWS_ACCESS_KEY>";

    /// <summary>
    /// Verbatim string: the returned text keeps the line breaks and the leading spaces of the
    /// indented lines between the PEM markers.
    /// </summary>
    public override string WatchList => @"-----BEGIN PUBLIC KEY-----
            MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCetuxJaIUq+9dcvFlpoaktB60GezZ5TPcHtKPqUSATCkRPZk5pE9Id1OVK1A9YGguPEFL+n7aBiihCtYpos8KRVGq5o6VAR47geI5wctm+DKvrIAAkGu/BQ0+kMzy3leT3pP4scghLM9hBqoT4SdsbrV6+T8UTRgwakXgMOumrxwIDAQAB
        -----END PUBLIC KEY-----";

    public override string TcpNofificationCenter => @"-----BEGIN PUBLIC KEY-----
            MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCFDEXUVoPMYxWs6g8Zcq1ElX9JAs050J9SOKbLTnOoMvcNqNUVBsJKoE/xqUPyEVoLKPd2TzD1dom6WXTqKUBPgAQGx4D7A4BAFX4HzjwhQtyqTitX7BCG/pd7pODeZ2sPF12gfWXYe4Srmg+MjMi3yrdfpQw1lYC77iYfOXv0bQIDAQAB
        -----END PUBLIC KEY-----";
}
