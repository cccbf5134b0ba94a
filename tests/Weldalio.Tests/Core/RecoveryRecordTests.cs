using System.IO;
using System.Text;
using Weldalio.Common.Recovery;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Core
{
    public class RecoveryRecordTests
    {
        [Fact]
        public void Recovery_record_keeps_the_security_password_off_the_disk_and_reads_it_back()
        {
            var service = Singleton<ServiceContract>.GetInstance();
            try
            {
                service.EncodeToFile(new DataContract { ToPage = "trade", Account = "10086", SecurityPassword = "pass-4711" });

                Assert.DoesNotContain("pass-4711", Encoding.UTF8.GetString(File.ReadAllBytes(Contract.FilePath)));
                var record = service.DecodeFromFile();
                Assert.Equal(("trade", "10086", "pass-4711"), (record.ToPage, record.Account, record.SecurityPassword));
            }
            finally
            {
                File.Delete(Contract.FilePath);
            }
        }
    }
}
