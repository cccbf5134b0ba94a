/*
 * Supplies RSA public keys as PEM text, plus a fixed news access key, for this product. WatchList
 * chooses between two embedded keys on every read by checking
 * ProductEditionConfig.IsTestEnvironment. The result therefore follows the flag at the time of
 * each call.
 */
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B.ZalvoVel;

public class PublicKeyConfigSpecial : PublicKeysConfig
{
    private string TestWatchList
    {
        get
        {
            // The verbatim literal keeps its leading spaces and each line's indentation as part of
            // the returned text.
            return @"  -----BEGIN PUBLIC KEY-----
                MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCd02Q5yydHPp2HLRRyBJ6EHlD6CEZ8BrLLGUH6bTn69/J+rrMXdjIIGBkYiQGPZcjoW5zdqEqVKB2zwJKybjq5/EdthjetNQDK3zq8/YIErFdtEYv6yy+clWg9peAQ0INI9IaIc6LxOeYkL1qtU79eTGluLJ0kTjReoO0hXqlSEwIDAQAB
                -----END PUBLIC KEY-----";
        }
    }
    private string ProductionWatchList
    {
        get
        {
            return @"  -----BEGIN PUBLIC KEY-----
                MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCiePeqBaPgQzif9ZXZ2b8FvYMn7qhNb1g1atHYKO/pQ8WFc1KuHSFXbeJc4SUfNP1oj4depLf0gKE6bqryuMjN/xswKFnq5bqHk/Aep0D+AnrpWU74Aya7iS3i2s+Mp5aSzJ11KUcoQdpA8Gq52N10vZINqN4rXq+tPomz76xKlQIDAQAB
                -----END PUBLIC KEY-----";
        }
    }

    public override string WatchList
    {
        get {
            if (ProductEditionConfig.IsTestEnvironment)
            {
                return TestWatchList;
            }
            return ProductionWatchList;
           }
    }

    public override string NewsAccessKey
    {
        get { return @"<NEWS_ACCESS_KEY>"; }
    }
}
