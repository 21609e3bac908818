/*
 * The start job: a spawned character's saved sets load, unreadable or newer data is kept safe, and
 * messages reach the player in English.
 */
using GearShift.Core;
using HostStubs;
using UnityEngine;
using Xunit;

namespace GearShift.Tests.Plugin
{
    [Collection("Host")]
    public sealed class StartTests
    {
        [Fact]
        public void SavedSetsLoadPaddedAndEditsAreSavedBack()
        {
            // Host.Sets(1, ...) saves two sets with the second one active. On load the store is
            // padded up to SetCount sets, and index 1 stays active.
            Player player = Host.Spawn(Host.Sets(1, new[] { "vanilla.helmet=HelmetLeather" }, new[] { "vanilla.chest=ArmorBronzeChest" }));

            Assert.Equal(1, Host.Store.ActiveIndex);
            Assert.Equal(Host.Config.SetCount.Value, Host.Store.Sets.Count);

            // The rename only reaches the player's custom data through an explicit Save, which
            // writes it as a "set=Scout" line.
            Host.Store.Rename(0, "Scout");
            PersistenceAdapter.Save();
            Assert.Contains("set=Scout", player.m_customData[PersistenceAdapter.Key]);
        }

        [Fact]
        public void UnreadableDataIsKeptOnceAndTheCharacterStartsEmpty()
        {
            // The version and active lines parse, but "broken line" does not. The raw text is
            // copied unchanged to CorruptKey, and the store starts with SetCount empty sets and no
            // active set (-1).
            Player player = Host.Spawn("v=1\nactive=0\nbroken line");

            Assert.Equal("v=1\nactive=0\nbroken line", player.m_customData[PersistenceAdapter.CorruptKey]);
            Assert.Equal(Host.Config.SetCount.Value, Host.Store.Sets.Count);
            Assert.All(Host.Store.Sets, set => Assert.Empty(set.Entries));
            Assert.Equal(-1, Host.Store.ActiveIndex);

            // A second unreadable value leaves the first copy alone.
            player.m_customData[PersistenceAdapter.Key] = "junk";
            // Spawning again reloads from the player's data. The new junk value must not overwrite
            // the first copy kept under CorruptKey.
            player.OnSpawned(false);
            Assert.Equal("v=1\nactive=0\nbroken line", player.m_customData[PersistenceAdapter.CorruptKey]);
            // After a corrupt load, Save succeeds and writes text that SetSerializer reads back
            // with status Ok.
            Assert.True(PersistenceAdapter.Save());
            Assert.Equal(ReadStatus.Ok, SetSerializer.Read(player.m_customData[PersistenceAdapter.Key]).Status);
        }

        [Fact]
        public void NewerDataLoadsReadOnlyAndIsNeverWrittenOver()
        {
            // Version 2 plus a line the reader does not know; the store loads it read-only instead
            // of rejecting it.
            const string Newer = "v=2\nactive=0\nset=Future\nx=whatever";
            Player player = Host.Spawn(Newer);

            Assert.True(Host.Store.IsReadOnly);
            Assert.False(PersistenceAdapter.Save());
            // Raising SetCount and letting a second pass would normally pad and save the store.
            // The read-only data must stay exactly as it was.
            Host.Config.SetCount.Value = 5;
            GameHost.RunFor(1f);

            Assert.Equal(Newer, player.m_customData[PersistenceAdapter.Key]);
        }

        [Fact]
        public void AShownMessageIsInEnglish()
        {
            Host.Spawn();
            // With no saved sets, pressing the cycle key produces exactly one message, and it is
            // in English.
            GameHost.RunFrame(KeyCode.H);
            Assert.Equal(new[] { "No set to switch to" }, Host.Messages);
        }
    }
}
