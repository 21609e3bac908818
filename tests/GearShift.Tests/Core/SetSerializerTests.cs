/*
 * Tests of the set text format: what survives a write and read, how each kind of bad text is
 * reported, and how newer, out-of-range and CRLF input are read.
 */
using System;
using System.Text;
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SetSerializerTests {
        // Lines 1 to 3, so the first line a case adds is line 4.
        private const string Head = "v=1\nactive=0\nset=A";

        [Fact]
        public void RoundTripKeepsEscapedNamesAndFields() {
            var store = new SetStore();
            // EnsureCount(3) also makes a third set that stays unnamed and empty, so the round
            // trip covers a set with no entries.
            store.EnsureCount(3);
            // A literal backslash-t in a name must not come back as a tab.
            store.Rename(0, @"A\tB\");
            store.Rename(1, "Two");
            // The prefab name holds a backslash, a literal backslash-t, a tab, LF, CR and a
            // trailing backslash. The last field is below int.MinValue, so it has to come back as
            // a long.
            store.SetEntry(0, "vanilla.helmet", new ItemRef("p\\t\t\n\r\\", -2, 3, -9000000000L));
            store.SetEntry(0, "mod.b", Snap.Ref("Plain"));
            // The same slot in a second set must not count as a duplicate.
            store.SetEntry(1, "vanilla.helmet", new ItemRef("Other", 4, 0, 7));
            store.SetActive(1);

            string text = SetSerializer.Write(store);
            ReadResult result = SetSerializer.Read(text);

            Assert.Equal(ReadStatus.Ok, result.Status);
            Assert.Equal(@"A\tB\", result.Store.Sets[0].Name);
            Assert.Equal("p\\t\t\n\r\\", result.Store.Sets[0].Get("vanilla.helmet").PrefabName);
            // Writing the read store again must give the same text, so every name, entry and the
            // active index survive, and each write orders and escapes them the same way.
            Assert.Equal(text, SetSerializer.Write(result.Store));
        }

        [Theory]
        [InlineData("x=1", 1)]
        [InlineData("v=one", 1)]
        [InlineData("v=0", 1)]
        [InlineData("v=1", 2)]
        [InlineData("v=1\nindex=0", 2)]
        [InlineData("v=1\nactive=", 2)]
        [InlineData(Head + "\n\nset=B", 4)]
        [InlineData(Head + "\nset=B\\q", 4)]
        [InlineData("v=1\nactive=0\ne=a.b\tp\t1\t0\t0", 3)]
        [InlineData(Head + "\ne=a.b\tp\t1\t0", 4)]
        [InlineData(Head + "\ne=ab\tp\t1\t0\t0", 4)]
        [InlineData(Head + "\ne=a.b\tp\t1\t0\t0\ne=a.b\tq\t1\t0\t0", 5)]
        [InlineData(Head + "\ne=a.b\t\t1\t0\t0", 4)]
        [InlineData(Head + "\ne=a.b\tp\\\t1\t0\t0", 4)]
        [InlineData(Head + "\ne=a.b\tp\t1.5\t0\t0", 4)]
        [InlineData(Head + "\ne=a.b\tp\t1\tx\t0", 4)]
        [InlineData(Head + "\ne=a.b\tp\t1\t0\t 0", 4)]
        [InlineData(Head + "\nset=\nset=\nset=\nset=\nset=", 8)]
        [InlineData(Head + "\nname=B", 4)]
        public void CorruptTextReportsItsLineAndKeepsNothing(string text, int line) {
            AssertCorruptAt(SetSerializer.Read(text), line);
        }

        [Fact]
        public void SixtyFifthEntryOfASetIsCorruptButTheCountRestartsPerSet() {
            // Two sets of exactly MaxEntriesPerSet entries each read fine, so the limit is counted
            // per set, not across the file.
            var text = new StringBuilder("v=1\nactive=0");
            foreach (string name in new[] { "A", "B" }) {
                text.Append("\nset=").Append(name);
                for (int i = 0; i < SetSerializer.MaxEntriesPerSet; i++) text.Append("\ne=s.e").Append(i).Append("\tp\t1\t0\t0");
            }
            Assert.Equal(ReadStatus.Ok, SetSerializer.Read(text.ToString()).Status);

            text.Append("\ne=s.extra\tp\t1\t0\t0");
            AssertCorruptAt(SetSerializer.Read(text.ToString()), 133);
        }

        [Fact]
        public void NewerVersionIsNotParsedAndGivesAReadOnlyStore() {
            // The second line is not valid v1 text, yet the status is Newer rather than Corrupt,
            // because nothing after the version line is parsed.
            ReadResult result = SetSerializer.Read("v=2\nnot a v1 line");

            Assert.Equal(ReadStatus.Newer, result.Status);
            Assert.Equal(2, result.Version);
            Assert.True(result.Store.IsReadOnly);
            // Saving it back would replace the newer data with an empty v1 text.
            Assert.Throws<InvalidOperationException>(() => SetSerializer.Write(result.Store));
        }

        [Theory]
        [InlineData("2")]
        [InlineData("-2")]
        public void OutOfRangeActiveIndexComesBackAsNone(string active) {
            // With two sets only 0 and 1 are valid; 2 and -2 both fall outside, and the read still
            // succeeds, just with no active set.
            ReadResult result = SetSerializer.Read("v=1\nactive=" + active + "\nset=A\nset=B");

            Assert.Equal(ReadStatus.Ok, result.Status);
            Assert.Equal(2, result.Store.Sets.Count);
            Assert.Equal(-1, result.Store.ActiveIndex);
        }

        [Fact]
        public void CrlfTextReadsLikeLf() {
            const string lf = "v=1\nactive=1\nset=A\ne=a.b\tp\t1\t2\t3\nset=B\n";
            // Every LF becomes CRLF, the trailing one included, and the CR must leave no mark on
            // names, fields or line count.
            ReadResult crlf = SetSerializer.Read(lf.Replace("\n", "\r\n"));

            Assert.Equal(ReadStatus.Ok, crlf.Status);
            Assert.Equal(SetSerializer.Write(SetSerializer.Read(lf).Store), SetSerializer.Write(crlf.Store));
        }

        /// <summary>
        /// A Corrupt read keeps nothing: no sets, version 0, no active set, and a writable store,
        /// unlike the Newer case.
        /// </summary>
        private static void AssertCorruptAt(ReadResult result, int line) {
            Assert.Equal(ReadStatus.Corrupt, result.Status);
            Assert.StartsWith("Corrupt at line " + line + ":", result.Error);
            Assert.Equal(0, result.Version);
            Assert.Empty(result.Store.Sets);
            Assert.False(result.Store.IsReadOnly);
            Assert.Equal(-1, result.Store.ActiveIndex);
        }
    }
}
