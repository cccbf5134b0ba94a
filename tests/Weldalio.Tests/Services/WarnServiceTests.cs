using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Domain.Shared.Const;
using Domain.Shared.Enum;
using Domain.Shared.Exceptions;
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UGD.DataProtocol;
using Xunit;

namespace Weldalio.Tests.Services
{
    /// <summary>
    /// The cloud alert services as the program wires them (UGDManager), reading the shipped
    /// workspace/appsettings.json with the service address pointed at a local listener.
    /// </summary>
    public class WarnServiceTests : IDisposable
    {
        private readonly LocalHttpServer _server = new LocalHttpServer();
        private readonly UGDManager _ugd = UGDManager.Instance;

        public WarnServiceTests()
        {
            var settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "appsettings.json");
            ConfigurationManager.Instance.Init(new Dictionary<string, string>
            {
                { "Warn:WarnUri", _server.Url + "warn" },
                { "WarnCookie", "sid=42" },
            }, false, settings);
        }

        public void Dispose() => _server.Dispose();

        private static StockWarnSettingDto Setting(string id = null) => new StockWarnSettingDto
        {
            Id = id,
            UserId = "u1",
            MarketCode = "17",
            Code = "600000",
            Name = "浦发银行",
            WarnIndexs = new List<StockWarnIndexDto> { new StockWarnIndexDto { CondId = 15, IndexValue = "10.2" } },
            PushSetting = new WarnPushSettingDto
            {
                Weldalio = new WeldalioWarnPushSettingDto { Status = "1", Type = new List<WeldalioWarnPushType> { WeldalioWarnPushType.Alarm, WeldalioWarnPushType.Popup } },
                Others = new List<OtherWarnPushSettingDto> { new OtherWarnPushSettingDto { PushClient = "android", PushStatus = "0", PushParams = "{}" } },
            },
        };

        [Fact]
        public async Task WarnTypesAreFetchedForTheMarketAndMapped()
        {
            _server.Reply = r => (200, "{\"status_code\":0,\"data\":[{\"id\":3,\"className\":\"价格\",\"showTag\":1,\"conds\":[{\"id\":15,\"condText\":\"股价涨到\",\"condUnit\":\"元\"}]}]}");

            var types = (await _ugd.TypeService.GetAll(new WarnTypeGetAllDto { MarketCode = "17" })).ToList();

            var request = _server.Last;
            Assert.Equal("GET", request.Method);
            Assert.Equal("/warn/warntype/get", request.Path);
            Assert.Equal("pc", request.Query["channel"]);
            Assert.Equal("17", request.Query["marketcode"]);
            Assert.Equal("sid=42", request.Headers["Cookie"]);
            Assert.Equal("价格", Assert.Single(types).ClassName);
            Assert.Equal("元", Assert.Single(types[0].Conds).CondUnit);
        }

        [Fact]
        public async Task NewSettingIsPostedAsFormWithJsonListsAndAppEntryLast()
        {
            _server.Reply = r => (200, "{\"status_code\":0,\"data\":true}");

            await _ugd.StockWarnService.AddOrUpdate(new StockWarnAddOrUpdateDto { Info = Setting() });

            var request = _server.Last;
            var form = request.Form();
            Assert.Equal("/warn/stockwarn/add", request.Path);
            Assert.Equal("600000", form["stkcode"]);
            Assert.Equal("浦发银行", form["stkname"]);
            Assert.Equal("weldalio_pc", form["appName"]);
            Assert.Equal("pc", form["channel"]);
            Assert.Null(form["id"]);
            Assert.Contains("\"condId\":15", form["warnIndexs"]);
            Assert.Equal("[{\"pushClient\":\"android\",\"pushStatus\":\"0\",\"pushParams\":\"{}\"},"
                + "{\"pushClient\":\"weldalio_pc\",\"pushStatus\":\"1\",\"pushParams\":\"[1,2]\"}]", form["pushInfo"]);
        }

        [Fact]
        public async Task WriteRepliesOtherThanTrueFail()
        {
            var update = new StockWarnAddOrUpdateDto { Info = Setting("5") };

            _server.Reply = r => (200, "{\"status_code\":0,\"data\":false,\"status_msg\":\"refused\"}");
            var refused = await Assert.ThrowsAsync<StockWarnSettingUpdateFailedException>(() => _ugd.StockWarnService.AddOrUpdate(update));
            Assert.Equal("/warn/stockwarn/update", _server.Last.Path);
            Assert.Equal("5", _server.Last.Form()["id"]);
            Assert.Equal("refused", refused.Message);

            _server.Reply = r => (200, "{\"status_code\":0,\"data\":\"ok\"}");
            await Assert.ThrowsAsync<HttpReturnNullOrEmptyException>(() => _ugd.StockWarnService.AddOrUpdate(update));
            _server.Reply = r => (200, "");
            await Assert.ThrowsAsync<HttpReturnNullOrEmptyException>(() => _ugd.StockWarnService.AddOrUpdate(update));

            _server.Reply = r => (200, "{\"status_code\":7}");
            var failed = await Assert.ThrowsAsync<HttpReturnFailedException>(() => _ugd.PushService.SetFrequencyAsync(new WarnPushFrequencySetDto { UserId = "u1", Frequency = 1 }));
            Assert.Equal("ErrorCode:7; ErrMsg:预警接口调用失败", failed.Message);
            Assert.Equal("1", _server.Last.Form()["frequency"]);

            _server.Reply = r => (500, "oops");
            await Assert.ThrowsAsync<HttpRequestException>(() => _ugd.StockWarnService.DeleteBatch(new StockWarnDeleteBatchDto { UserId = "u1", WarnIds = new[] { "3", "7", "9" } }));
            Assert.Equal("3,7,9", _server.Last.Form()["warnIds"]);
        }

        [Fact]
        public async Task InvalidRequestsAreRejectedBeforeAnyCall()
        {
            var noIndex = Setting();
            noIndex.WarnIndexs = new List<StockWarnIndexDto>();
            var noOwnPush = Setting();
            noOwnPush.PushSetting.Weldalio = null;
            var noStatus = Setting();
            noStatus.PushSetting.Weldalio.Status = "";

            await Assert.ThrowsAsync<ValidationException>(() => _ugd.StockWarnService.AddOrUpdate(new StockWarnAddOrUpdateDto()));
            await Assert.ThrowsAsync<ValidationException>(() => _ugd.StockWarnService.AddOrUpdate(new StockWarnAddOrUpdateDto { Info = noIndex }));
            await Assert.ThrowsAsync<ValidationException>(() => _ugd.StockWarnService.AddOrUpdate(new StockWarnAddOrUpdateDto { Info = noOwnPush }));
            await Assert.ThrowsAsync<ValidationException>(() => _ugd.StockWarnService.AddOrUpdate(new StockWarnAddOrUpdateDto { Info = noStatus }));
            await Assert.ThrowsAsync<ValidationException>(() => _ugd.StockWarnService.DeleteBatch(new StockWarnDeleteBatchDto { UserId = "u1" }));
            await Assert.ThrowsAsync<ValidationException>(() => _ugd.StockWarnService.GetDefaultValue(new StockWarnDefaultValueGetDto { CondId = "15", MarketCode = "17" }));
            await Assert.ThrowsAsync<ValidationException>(() => _ugd.PushService.GetPushRecords(new WarnPushRecordGetDto { UserId = "u1", StartTime = "20240101" }));
            await Assert.ThrowsAsync<ValidationException>(() => _ugd.TypeService.GetAll(new WarnTypeGetAllDto()));
            Assert.Empty(_server.Requests);
        }

        [Fact]
        public async Task SettingsReadBackSplitTheAppsOwnPushEntryFromOthers()
        {
            _server.Reply = r => (200, "{\"status_code\":0,\"data\":[{\"marketCode\":\"17\",\"stkCode\":\"600000\",\"stkName\":\"浦发银行\",\"warnInfos\":["
                + "{\"id\":7,\"warnStatus\":1,\"frequency\":0,\"warnIndexs\":[{\"condId\":15,\"indexValue\":\"10.2\"}],"
                + "\"pushInfo\":[{\"pushClient\":\"weldalio_pc\",\"pushStatus\":\"1\",\"pushParams\":\"[2]\"},{\"pushClient\":\"ios\",\"pushStatus\":\"0\",\"pushParams\":\"{}\"}]},"
                + "{\"id\":8,\"warnIndexs\":[]}]}]}");

            var group = Assert.Single(await _ugd.StockWarnService.Get(new StockWarnDataGetDto { UserId = "u1" }));

            Assert.Equal("u1", _server.Last.Query["userId"]);
            Assert.Equal(("600000", "浦发银行"), (group.Code, group.Name));
            var first = group.WarnInfos[0];
            Assert.Equal(("7", "1"), (first.Id, first.WarnStatus));
            Assert.Equal(15, Assert.Single(first.WarnIndexs).CondId);
            Assert.Equal(new[] { WeldalioWarnPushType.Popup }, first.PushSetting.Weldalio.Type);
            Assert.Equal("ios", Assert.Single(first.PushSetting.Others).PushClient);
            // no pushInfo at all still gives an empty push setting
            Assert.Null(group.WarnInfos[1].PushSetting.Weldalio.Status);
            Assert.Empty(group.WarnInfos[1].PushSetting.Others);

            _server.Reply = r => (200, "{\"status_code\":0,\"data\":{\"defaultValue\":\"9.5\"}}");
            Assert.Equal("9.5", await _ugd.StockWarnService.GetDefaultValue(new StockWarnDefaultValueGetDto { CondId = "15", MarketCode = "17", Code = "600000" }));
            Assert.Equal("600000", _server.Last.Query["stkcode"]);
        }

        [Fact]
        public async Task PushSettingsRecordsAndFrequencyRoundTrip()
        {
            _server.Reply = r => (200, "{\"status_code\":0,\"data\":{\"userId\":\"u1\",\"pushInfo\":["
                + "{\"pushClient\":\"weldalio_pc\",\"pushStatus\":\"1\",\"pushParams\":\"[1]\"},{\"pushClient\":\"android\",\"pushStatus\":\"1\",\"pushParams\":\"{}\"}]}}");
            var setting = await _ugd.PushService.GetSetting(new WarnPushSettingGetDto { UserId = "u1" });
            Assert.Equal(("POST", "/warn/warnpush/get"), (_server.Last.Method, _server.Last.Path));
            Assert.Equal(new[] { WeldalioWarnPushType.Alarm }, setting.Weldalio.Type);
            Assert.Equal("android", Assert.Single(setting.Others).PushClient);

            _server.Reply = r => (200, "{\"status_code\":0,\"data\":{\"userId\":\"u1\"}}");
            Assert.Null(await _ugd.PushService.GetSetting(new WarnPushSettingGetDto { UserId = "u1" }));

            _server.Reply = r => (200, "{\"status_code\":0,\"data\":true}");
            await _ugd.PushService.SetSetting(new WarnPushSettingSetDto { UserId = "u1", Setting = new WarnPushSettingDto { Weldalio = new WeldalioWarnPushSettingDto { Status = "0", Type = new List<WeldalioWarnPushType>() } } });
            Assert.Equal("[{\"pushClient\":\"weldalio_pc\",\"pushStatus\":\"0\",\"pushParams\":\"[]\"}]", _server.Last.Form()["pushInfo"]);

            _server.Reply = r => (200, "{\"status_code\":0,\"data\":[{\"marketCode\":\"17\",\"stkCode\":\"600000\",\"stkName\":\"浦发银行\",\"warnSends\":[{\"warnId\":7,\"touchTime\":\"09:31:02\",\"touchText\":\"股价涨到10.2元\"}]}]}");
            var record = Assert.Single(await _ugd.PushService.GetPushRecords(new WarnPushRecordGetDto { UserId = "u1", StartTime = "20240102", EndTime = "20240103" }));
            Assert.Equal(("20240102", "20240103"), (_server.Last.Query["startDate"], _server.Last.Query["endDate"]));
            Assert.Equal(("600000", "浦发银行"), (record.Code, record.Name));
            Assert.Equal("股价涨到10.2元", Assert.Single(record.Infos).TouchText);

            _server.Reply = r => (200, "{\"status_code\":0,\"data\":{\"frequency\":1}}");
            Assert.Equal(1, (await _ugd.PushService.GetFrequencyAsync(new WarnPushFrequencyGetDto { UserId = "u1" })).Frequency);
            Assert.Equal("pc", _server.Last.Form()["channel"]);
        }
    }
}
