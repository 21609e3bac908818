/*
 * Tests of set name normalization: stripping comes before trimming, and truncation keeps
 * surrogate pairs whole and leaves no trailing space.
 */
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SetNameRulesTests {
        [Theory]
        [InlineData(null, "")]
        // Trimming first would keep the spaces that sit inside the '$' and the tab.
        [InlineData("$ \tAB \u0001$", "AB")]
        [InlineData("abcdefghijklmnopqrstuvwxyz", "abcdefghijklmnopqrst")]
        // The 20th char is a space; the cut must not leave it at the end.
        [InlineData("abcdefghijklmnopqrs tuv", "abcdefghijklmnopqrs")]
        // The 20th char is the high half of an emoji; it goes with its low half.
        [InlineData("abcdefghijklmnopqrs\U0001F600", "abcdefghijklmnopqrs")]
        // Here the pair ends exactly at 20 and stays.
        [InlineData("abcdefghijklmnopqr\U0001F600x", "abcdefghijklmnopqr\U0001F600")]
        public void Normalize(string name, string expected) {
            Assert.Equal(expected, SetNameRules.Normalize(name));
        }
    }
}
