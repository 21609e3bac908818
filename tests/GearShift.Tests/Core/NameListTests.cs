/*
 * Tests of the short name list: empty names are dropped before counting, and the rest past the
 * limit fold into a count.
 */
using System;
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class NameListTests {
        [Theory]
        [InlineData(3, "A, B, C +2", "A", null, "", "B", "C", "D", "E")]
        [InlineData(3, "A, B, C", "A", "B", "C")]
        [InlineData(1, "", null, "")]
        public void Format(int max, string expected, params string[] names) {
            Assert.Equal(expected, NameList.Format(names, max));
        }

        [Fact]
        public void MaxBelowOneThrows() {
            Assert.Throws<ArgumentOutOfRangeException>(() => NameList.Format(new[] { "A" }, 0));
        }
    }
}
