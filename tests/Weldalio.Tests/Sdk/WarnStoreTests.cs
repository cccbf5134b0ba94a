using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.Storage;
using Weldalio.Sdk.StockWarn.UI.Presentation;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class WarnStoreTests
    {
        private sealed class MemoryFiles : IWarnFiles
        {
            public string Rules = "", Results = "", ReadStatus = "";
            public string ReadRules() => Rules;
            public void WriteRules(string content) => Rules = content;
            public string ReadResults() => Results;
            public void WriteResults(string content) => Results = content;
            public string ReadReadStatus() => ReadStatus;
            public void WriteReadStatus(string content) => ReadStatus = content;
        }

        private sealed class CodeLookup : ISecurityLookup
        {
            public Task<IReadOnlyDictionary<string, Security>> ResolveCodesAsync(IReadOnlyCollection<string> codes)
            {
                IReadOnlyDictionary<string, Security> found = codes.Where(c => c == "600000").ToDictionary(c => c, c => Pufa);
                return Task.FromResult(found);
            }

            public Security FromMarketCode(string marketString, string code) => Security.FromString(marketString + code);
        }

        private sealed class Text : IWarnText
        {
            public string Comment(string conditionKey, string value) => conditionKey + ">=" + value;
            public string ResultType(string conditionKey) => "type-" + conditionKey;
        }

        private sealed class Clock : IClock
        {
            public DateTime Now { get; set; } = new DateTime(2024, 3, 1, 10, 0, 0);
            public long UnixSeconds => 0;
        }

        private static readonly Security Pufa = Security.FromString("USHA600000");

        private readonly MemoryFiles files = new MemoryFiles();
        private readonly Clock clock = new Clock();

        private LocalWarnStore NewStore() => new LocalWarnStore(files, new CodeLookup(), new Text(), clock);

        private static WarnRule Rule(WarnSource source, string id, Security security) => new WarnRule
        {
            Id = new WarnRuleId(source, id),
            Security = security,
            SecurityName = "浦发银行",
            TriggerMode = 9,
            Conditions = new List<WarnRuleCondition> { new WarnRuleCondition("a", "10.50") },
        };

        [Fact]
        public async Task LocalRulesMessagesAndReadFlagsComeBackAfterASave()
        {
            var store = NewStore();
            await store.SaveRulesAsync(new[] { Rule(WarnSource.Local, "r1", Pufa), Rule(WarnSource.Remote, "c1", Pufa) });
            var local = new WarnMessageItem { Security = Pufa, MarketCode = "USHA", Code = "600000", TouchTime = "2024/03/01 09:45:00", TouchText = "a>=10.50", IsRead = true };
            var remote = new WarnMessageItem { IsRemote = true, TouchId = "t9", IsRead = true };
            await store.SaveEventsAsync(new[] { local, remote }, 3);
            await store.SaveReadStatusAsync(new[] { local, remote });

            LocalWarnData data = await NewStore().LoadAsync();

            WarnRule rule = Assert.Single(data.Rules);
            Assert.Equal(new WarnRuleId(WarnSource.Local, "r1"), rule.Id);
            Assert.Equal(Pufa, rule.Security);
            Assert.True(rule.Enabled);
            Assert.True(rule.IsContinuous);
            Assert.Equal(9, rule.TriggerMode);
            Assert.Equal("a>=10.50", rule.LocalMeta.Comment);

            // Messages come back unread; the read flags are a separate list.
            WarnMessageItem message = Assert.Single(data.Events);
            Assert.Equal(Pufa, message.Security);
            Assert.False(message.IsRead);
            Assert.Equal(3, data.DefaultTriggerMode);
            Assert.Equal(new[] { local.DedupeKey, remote.DedupeKey }, data.ReadStatus.Where(m => m.IsRead).Select(m => m.DedupeKey));
        }

        [Fact]
        public async Task YesterdaysMessagesAndUnresolvedCodesAreDropped()
        {
            Assert.Empty((await NewStore().LoadAsync()).Rules);

            var store = NewStore();
            await store.SaveRulesAsync(new[] { Rule(WarnSource.Local, "r1", Security.FromString("USZA000001")) });
            await store.SaveEventsAsync(new[] { new WarnMessageItem { Security = Pufa, MarketCode = "USHA", Code = "600000" } }, 2);

            clock.Now = clock.Now.AddDays(1);
            LocalWarnData data = await NewStore().LoadAsync();
            Assert.Empty(data.Rules);
            Assert.Empty(data.Events);
            Assert.Equal(2, data.DefaultTriggerMode);
        }

        [Fact]
        public void TheCreateFormChecksItsRowsBeforeMakingADraft()
        {
            var price = new ConditionInput { Key = "a", Checked = true, NeedsValue = true, Value = "10.5" };
            var rise = new ConditionInput { Key = "c", Checked = false, NeedsValue = true, Value = "" };

            Assert.Equal(CreateFormError.NoSecurity, WarnCreateForm.BuildLocal(Security.BadSecurity, new[] { price }, 3, false).Error);
            Assert.Equal(CreateFormError.NoneChecked, WarnCreateForm.BuildLocal(Pufa, new[] { rise }, 3, false).Error);
            rise.Checked = true;
            Assert.Equal(CreateFormError.CheckedButEmpty, WarnCreateForm.BuildLocal(Pufa, new[] { price, rise }, 3, false).Error);

            // The continuous box sets or clears bit 8 and keeps the other mode bits.
            CreateFormResult local = WarnCreateForm.BuildLocal(Pufa, new[] { price }, 3, true);
            Assert.True(local.Ok);
            Assert.Equal(11, local.Draft.TriggerMode);
            Assert.Equal(3, WarnCreateForm.BuildLocal(Pufa, new[] { price }, 11, false).Draft.TriggerMode);
            Assert.Equal(WarnSource.Local, local.Draft.Source);

            // Remote rows: a multi-select yields one condition per option, long values are rounded,
            // and an edit may change one condition only.
            var volume = new ConditionInput { Key = "12", Checked = true, NeedsValue = true, Value = "1,200.6", IsLong = true };
            var kinds = new ConditionInput { Key = "30", Checked = true, IsMultiSelect = true, MultiValues = new[] { "x", "y" } };
            CreateFormResult remote = WarnCreateForm.BuildRemote(Pufa, new[] { volume, kinds }, WarnPushFrequency.DeleteIfTrigger, false);
            Assert.Equal(new[] { "12=1201", "30=x", "30=y" }, remote.Draft.Conditions.Select(c => c.Key + "=" + c.Value));
            Assert.Equal(CreateFormError.MultiConditionInEdit, WarnCreateForm.BuildRemote(Pufa, new[] { kinds }, WarnPushFrequency.DeleteIfTrigger, true).Error);

            volume.Checked = kinds.Checked = false;
            Assert.Equal(CreateFormError.RemoteNoneCheckedButHasInputs, WarnCreateForm.BuildRemote(Pufa, new[] { volume, kinds }, WarnPushFrequency.DeleteIfTrigger, false).Error);
        }
    }
}
