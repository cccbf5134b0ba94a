using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>The TClaw launcher: manifest from the feed, installer download, SHA-512 check.</summary>
    [Collection("Plugins")]
    public class TClawFeedTests
    {
        /// <summary>Answers each URL from a table, as the update feed would.</summary>
        private sealed class Feed : HttpMessageHandler
        {
            public Func<string, byte[]> Body;
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                var body = Body(request.RequestUri.ToString());
                return Task.FromResult(body == null
                    ? new HttpResponseMessage(HttpStatusCode.NotFound)
                    : new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(body) });
            }
        }

        [Fact]
        public async Task Manifest_is_read_and_the_installer_downloaded_and_verified()
        {
            var installer = Encoding.ASCII.GetBytes("installer bytes " + Guid.NewGuid());
            string sha;
            using (var h = SHA512.Create()) sha = Convert.ToBase64String(h.ComputeHash(installer));
            string yaml = "version: 1.2.3\nfiles:\n  - url: TClaw Setup.exe\n    sha512: " + sha + "\n    size: 99\npath: 'TClaw Setup.exe'\nsha512: other\n";
            var feed = new Feed
            {
                Body = url => url == LauncherConfig.FeedBaseUrl + "latest.yml" ? Encoding.UTF8.GetBytes(yaml)
                            : url == LauncherConfig.FeedBaseUrl + "TClaw%20Setup.exe" || url == LauncherConfig.FeedBaseUrl + "TClaw Setup.exe" ? installer
                            : null
            };
            var http = new HttpClient(feed);

            var manifest = await new UpdateFeedClient(http).FetchAsync();
            Assert.Equal("1.2.3", manifest.Version);
            Assert.Equal("TClaw Setup.exe", manifest.Path);   // quotes stripped
            Assert.Equal(sha, manifest.Sha512);               // the first sha512 (the file entry's) wins
            Assert.Equal(99, manifest.Size);

            var download = new DownloadService(http);
            string file = await download.DownloadAsync(manifest, null);
            try
            {
                Assert.Equal(installer, File.ReadAllBytes(file));
                Assert.True(await download.VerifySha512Async(file, manifest.Sha512));
                Assert.False(await download.VerifySha512Async(file, Convert.ToBase64String(new byte[64])));
            }
            finally { File.Delete(file); }

            feed.Body = _ => null;
            await Assert.ThrowsAsync<HttpRequestException>(() => new UpdateFeedClient(http).FetchAsync());
        }
    }
}
