using System.Collections.Generic;
using Module.LimitupGene;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// 103's limit-up gene: the panel fills a map keyed by GeneFields' fields and its grid reads it back
    /// through fields made from a column's bound id, so a field is found by its id alone.
    /// </summary>
    public class LimitupGeneFieldTests
    {
        [Fact]
        public void FieldsMadeFromAnIdFindTheValuesOfTheNamedFields()
        {
            var row = new Dictionary<GeneField, FieldValue>
            {
                { GeneFields.field_limitup_times, new FieldValue(5) },
                { GeneFields.fileds_nextday[0], new FieldValue("45.00%") },
            };

            var bound = GeneField.FromID(7);
            Assert.Equal("high_probability", bound.DisplayName);
            Assert.True(row.ContainsKey(bound));
            Assert.True(row.ContainsKey(GeneField.FromID(3)));
            Assert.False(row.ContainsKey(GeneField.FromID(4)));

            // Ids 6 and 11 have no name: no bound field, though the panel's own constructor still makes one.
            Assert.Null(GeneField.FromID(6));
            Assert.Equal("<Property>", new GeneField(11).DisplayName);
        }
    }
}
