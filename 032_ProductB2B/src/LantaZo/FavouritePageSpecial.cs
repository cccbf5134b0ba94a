/*
 * Supplies the RSA public keys this product uses for the notification center, the watch list and
 * Level-2 rights. It also defines an empty favourites page subclass that keeps all base behavior.
 * Each key is a PEM string in a get-only property, set once per instance. The Level-2 key is the
 * only value chosen at read time: it switches between the test key and the production key by the
 * edition's test-environment flag. The factory's CreateRsaPublicKeyConfigInstance and
 * CreateFavouritePageInstance construct these two types.
 */
using Weldalio.Sdk;

namespace Product.B2B.LantaZo
{
	public class PublicKeyConfigSpecial : PublicKeysConfig
	{
		public override string TcpNofificationCenter { get;} = "-----BEGIN PUBLIC KEY-----\r\nMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAizJKJQcercNHJkKZ4tbUA2sDpHz1BZIXi4KZaOtkOJM3I1hAASSmX9FkCCa4L4WrNgyBCaAacI7b1CR0MR0khXu5RLt9dbzgKKAeuP09Y1YT5LH52+M+1UQffYYoZelzMSFbgMoDEjxiEtwiSbCNTDNP6aBoNQqKOHcgIdb/7wgMRHIR4zj+TrwZAG8lVDxalNTpMrjU17xguRBmC0o+saLa8GvvLubnotnDtg2X2HNphdWs09ZEWYOyl+t4nc/NGHxSoq3IR9WAqMe4gd4KMOm1EvtuoXAASguasfmFPEMhwb39es79Jna2l0mcJapR19D/o98F7zISBGm4W1xXxwIDAQAB\r\n-----END PUBLIC KEY-----";
		public override string WatchList { get;} = "-----BEGIN PUBLIC KEY-----\r\n            MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDLS3RJ84ORJgB4IFt/Zv3AxKF9\r\n            hr5DkTp55k7AP91MgH8ok2maczb1hvpJh8QlbxooR6LYgsemAyUpEITGPhnG+oWN\r\n            RdU6EgTTEpKO78poS/ukhHaU/9ZopbajisUJySNNSzsSKfLpMiNmh0ngkOQUl6c8\r\n            ookVVYhzSwBn1s7HpwIDAQAB\r\n            -----END PUBLIC KEY-----";
		public override string NewsAccessKey { get; } = "YOUR_NEWS_ACCESS_KEY";
		protected string ProductionLevel2RightsKey { get; } = "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC1KXXE9icYnJYPAlokBwPR4ikOotmOgM+eQSrh1SjbMqvk+z7N2E1hWSUwlbodkSz4mUmnNgPxiP717T8RiGwe2NWwgdm5hF1IsBsFwTfn3vo6uThZW2/WgJNqu8afJpK1+myQntw7io1eDh2IOQ0CXtFPmGR/KrzK+dAL8Aof/wIDAQAB\r\n-----END PUBLIC KEY-----";
		/// <summary>
		/// This getter is evaluated on every read, so a change of IsTestEnvironment takes effect at
		/// the next read. TestLevel2RightsKey is not declared here, so it comes from the
		/// PublicKeysConfig base chain.
		/// </summary>
		public override string Level2RightsKey
		{
			get 
			{
				if (ProductEditionConfig.IsTestEnvironment)
				{
					return TestLevel2RightsKey;
				}
				else
				{
					return ProductionLevel2RightsKey;
				}
			}
		}
	}

    class FavouritePageSpecial : FavouritePage
    {
    }
}
