/*
 * Overrides the base PublicKeysConfig to supply this product's key material: fixed PEM public keys
 * for the TCP notification center and the watch list, a fixed news access key, and a Level-2
 * rights key chosen by environment.
 */
using Weldalio.Sdk;

namespace Product.B2B.NormeVik
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string TcpNofificationCenter => @"-----BEGIN PUBLIC KEY-----
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAizJKJQcercNHJkKZ4tbUA2sDpHz1BZIXi4KZaOtkOJM3I1hAASSmX9FkCCa4L4WrNgyBCaAacI7b1CR0MR0khXu5RLt9dbzgKKAeuP09Y1YT5LH52+M+1UQffYYoZelzMSFbgMoDEjxiEtwiSbCNTDNP6aBoNQqKOHcgIdb/7wgMRHIR4zj+TrwZAG8lVDxalNTpMrjU17xguRBmC0o+saLa8GvvLubnotnDtg2X2HNphdWs09ZEWYOyl+t4nc/NGHxSoq3IR9WAqMe4gd4KMOm1EvtuoXAASguasfmFPEMhwb39es79Jna2l0mcJapR19D/o98F7zISBGm4W1xXxwIDAQAB
-----END PUBLIC KEY-----";

        /// <summary>
        /// Because this is a verbatim literal, the leading spaces on each indented line are part of
        /// the returned text.
        /// </summary>
        public override string WatchList => @"-----BEGIN PUBLIC KEY-----
            MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDLS3RJ84ORJgB4IFt/Zv3AxKF9
            hr5DkTp55k7AP91MgH8ok2maczb1hvpJh8QlbxooR6LYgsemAyUpEITGPhnG+oWN
            RdU6EgTTEpKO78poS/ukhHaU/9ZopbajisUJySNNSzsSKfLpMiNmh0ngkOQUl6c8
            ookVVYhzSwBn1s7HpwIDAQAB
            -----END PUBLIC KEY-----";

        public override string NewsAccessKey => @"YOUR_NEWS_ACCESS_KEY";

        /// <summary>
        /// Protected, so subclasses can reuse it; Level2RightsKey returns it only when not in a
        /// test environment.
        /// </summary>
        protected string ProductionLevel2RightsKey => @"-----BEGIN PUBLIC KEY-----
MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC1KXXE9icYnJYPAlokBwPR4ikOotmOgM+eQSrh1SjbMqvk+z7N2E1hWSUwlbodkSz4mUmnNgPxiP717T8RiGwe2NWwgdm5hF1IsBsFwTfn3vo6uThZW2/WgJNqu8afJpK1+myQntw7io1eDh2IOQ0CXtFPmGR/KrzK+dAL8Aof/wIDAQAB
-----END PUBLIC KEY-----";

        /// <summary>
        /// The environment flag is checked on every read, so the result follows the current value
        /// of ProductEditionConfig.IsTestEnvironment.
        /// </summary>
        public override string Level2RightsKey => ProductEditionConfig.IsTestEnvironment ? TestLevel2RightsKey : ProductionLevel2RightsKey;
    }
}
