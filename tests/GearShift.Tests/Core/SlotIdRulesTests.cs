/*
 * Tests of the slot id syntax: dotted segments of letters, digits, '_' and '-', at most 128 chars.
 */
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SlotIdRulesTests {
        [Theory]
        [InlineData("a.b", true)]
        [InlineData("Mod_1.ring-2.left", true)]
        [InlineData(null, false)]
        [InlineData("", false)]
        [InlineData("helmet", false)]
        [InlineData(".head", false)]
        [InlineData("head.", false)]
        [InlineData("a..b", false)]
        [InlineData("a.b c", false)]
        // A trailing newline would pass a check that ends on '$'.
        [InlineData("a.b\n", false)]
        public void IsValid(string slotId, bool expected) {
            Assert.Equal(expected, SlotIdRules.IsValid(slotId));
        }

        [Fact]
        public void LengthIsCappedAt128() {
            string max = "a." + new string('b', SlotIdRules.MaxLength - 2);
            Assert.True(SlotIdRules.IsValid(max));
            Assert.False(SlotIdRules.IsValid(max + "b"));
        }
    }
}
