/*
 * The switching job as a player meets it: keys and the window's Equip button start a switch, the
 * game's action time runs, and the set is worn, refused with a reason, or cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HostStubs;
using UnityEngine;
using Xunit;

namespace GearShift.Tests.Plugin
{
    /// <summary>
    /// xUnit runs tests in one collection one at a time. These tests share the host's singletons:
    /// the store, the config, the HUD messages and GearShiftApi.
    /// </summary>
    [Collection("Host")]
    public sealed class SwitchTests
    {
        /// <summary>
        /// Both sets cover the helmet and chest slots, so switching between them replaces both worn
        /// pieces.
        /// </summary>
        private static readonly string[] Leather = { "vanilla.helmet=HelmetLeather", "vanilla.chest=ArmorLeatherChest" };
        private static readonly string[] Bronze = { "vanilla.helmet=HelmetBronze", "vanilla.chest=ArmorBronzeChest" };

        /// <summary>Wears the leather pieces of the active set 1 and carries the bronze pieces of set 2.</summary>
        private static Player SpawnLeatherWornBronzeCarried(params string[][] more)
        {
            // Index 0 makes set 1 active. Any extra sets passed in `more` follow as set 3 onward.
            Player player = Host.Spawn(Host.Sets(0, new[] { Leather, Bronze }.Concat(more).ToArray()));
            Host.Wear(player, "HelmetLeather");
            Host.Wear(player, "ArmorLeatherChest");
            Host.Give(player, "HelmetBronze");
            Host.Give(player, "ArmorBronzeChest");
            return player;
        }

        /// <summary>
        /// Sorted names let the assertions list the equipped pieces alphabetically, whatever order
        /// they were equipped in.
        /// </summary>
        private static string[] Worn(Player player) =>
            player.GetInventory().GetAllItems().Where(i => i.m_equipped).Select(i => i.m_dropPrefab.name).OrderBy(n => n).ToArray();

        private static void Press(KeyCode key)
        {
            // Clearing the HUD's shown messages first means the messages checked afterwards come
            // from this key press.
            MessageHud.instance.m_shown.Clear();
            GameHost.RunFrame(key);
        }

        /// <summary>Presses the cycle key and checks nothing started, with the reason shown.</summary>
        private static void AssertRefused(Player player, string message)
        {
            Press(KeyCode.H);
            Assert.False(GearShiftApi.IsSwitching);
            Assert.Contains(message, Host.Messages);
            // Three seconds is longer than the switches in the other tests take to finish (within
            // 2.1 s). A switch that had started anyway would have changed the worn pieces by now.
            GameHost.RunFor(3f);
            Assert.Equal(new[] { "ArmorLeatherChest", "HelmetLeather" }, Worn(player));
        }

        [Fact]
        public void CycleKeyWearsNextSetThenWrapsPastASetWithNothingToEquip()
        {
            Player player = SpawnLeatherWornBronzeCarried(new[] { "vanilla.legs=ArmorBronzeLegs" });

            // Timing: after 1.5 s the leather is still worn, and by 2.1 s the bronze is on. The
            // game's action time therefore ends between those two points.
            Press(KeyCode.H);
            Assert.True(GearShiftApi.IsSwitching);
            GameHost.RunFor(1.5f);
            Assert.Equal(new[] { "ArmorLeatherChest", "HelmetLeather" }, Worn(player));
            GameHost.RunFor(0.6f);
            Assert.Equal(new[] { "ArmorBronzeChest", "HelmetBronze" }, Worn(player));
            Assert.Equal(1, Host.Store.ActiveIndex);
            // The new active index is saved to the player's data as soon as the switch completes.
            Assert.Contains("active=1", player.m_customData[PersistenceAdapter.Key]);
            Assert.Contains("Switched to Set 2", Host.Messages);

            // Set 3's legs are not carried: the press says so, and the next one moves past it.
            Press(KeyCode.H);
            // From active index 1 this press targets set 3 and is refused without starting
            // anything. The next press ends on index 0, so it wraps past the end instead of trying
            // index 2 again.
            Assert.Contains("Nothing of Set 3 can be equipped", Host.Messages);
            Press(KeyCode.H);
            GameHost.RunFor(2f);
            Assert.Equal(new[] { "ArmorLeatherChest", "HelmetLeather" }, Worn(player));
            Assert.Equal(0, Host.Store.ActiveIndex);
        }

        [Fact]
        public void SetKeyAndWindowEquipButtonJumpStraightToTheirSet()
        {
            Player player = SpawnLeatherWornBronzeCarried(new[] { "vanilla.legs=ArmorLeatherLegs" });
            Host.Give(player, "ArmorLeatherLegs");
            // SetKeys is indexed from 0, so SetKeys[2] is the key for Set 3.
            Host.Config.SetKeys[2].Value = KeyCode.Alpha3;

            Press(KeyCode.Alpha3);
            GameHost.RunFor(2f);
            Assert.Equal(2, Host.Store.ActiveIndex);
            Assert.Contains("ArmorLeatherLegs", Worn(player));

            // J opens the window. Selecting the "Set 2" row and pressing Equip starts a switch to
            // that set without using the cycle key.
            Press(KeyCode.J);
            Host.ClickWindowButton("Set 2");
            Host.ClickWindowButton("Equip");
            GameHost.RunFor(2f);
            Assert.Equal(1, Host.Store.ActiveIndex);
            // Set 2 has no legs entry, so the leather legs put on by set 3 stay worn; only the
            // helmet and chest change.
            Assert.Equal(new[] { "ArmorBronzeChest", "ArmorLeatherLegs", "HelmetBronze" }, Worn(player));
        }

        [Fact]
        public void AlreadyWornSetBecomesActiveWithoutAnAction()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            Host.Config.SetKeys[1].Value = KeyCode.Alpha2;
            // Every carried piece is equipped directly, so set 2 is already fully worn before its
            // key is pressed.
            foreach (ItemDrop.ItemData item in player.GetInventory().GetAllItems().Where(i => !i.m_equipped).ToList())
                player.EquipItem(item);

            Press(KeyCode.Alpha2);

            // No timed action starts. Set 2 still becomes active, is saved, and a message says it
            // was already equipped.
            Assert.False(GearShiftApi.IsSwitching);
            Assert.Equal(1, Host.Store.ActiveIndex);
            Assert.Contains("active=1", player.m_customData[PersistenceAdapter.Key]);
            Assert.Contains("Set 2 is already equipped", Host.Messages);
        }

        [Fact]
        public void NothingToEquipNamesWhatIsMissingAndWhatIsBroken()
        {
            Player player = Host.Spawn(Host.Sets(0, Leather, Bronze));
            Host.Wear(player, "HelmetLeather");
            Host.Wear(player, "ArmorLeatherChest");
            // The bronze chest is carried but at zero durability, and the bronze helmet is not
            // carried at all. The expected messages are in order: the headline, then the missing
            // pieces, then the broken ones.
            Host.Give(player, "ArmorBronzeChest").m_durability = 0f;

            Press(KeyCode.H);

            Assert.False(GearShiftApi.IsSwitching);
            Assert.Equal(new[] { "Nothing of Set 2 can be equipped", "Missing: Bronze helmet", "Broken: Bronze plate cuirass" }, Host.Messages);
        }

        [Fact]
        public void APieceTheGameRefusesAtTheEndIsNamed()
        {
            // Set 2 also has leggings, so one piece can fail while the others succeed.
            Player player = Host.Spawn(Host.Sets(0, Leather, Bronze.Append("vanilla.legs=ArmorBronzeLegs").ToArray()));
            Host.Wear(player, "HelmetLeather");
            ItemDrop.ItemData helmet = Host.Give(player, "HelmetBronze");
            Host.Give(player, "ArmorBronzeChest");
            ItemDrop.ItemData legs = Host.Give(player, "ArmorBronzeLegs");
            // Another mod takes the leggings away the moment the switch puts the helmet on.
            Inventory inventory = player.GetInventory();
            // The handler runs on every inventory change. It removes the leggings only once the
            // helmet is equipped, which happens while the switch is already completing.
            inventory.m_onChanged += () => { if (helmet.m_equipped) inventory.RemoveItem(legs); };

            Press(KeyCode.H);
            GameHost.RunFor(2.1f);

            // A partly applied switch still reports success, and the piece that could not be put
            // on is named in its own message.
            Assert.Contains("Switched to Set 2", Host.Messages);
            Assert.Contains("Can't equip: Bronze plate leggings", Host.Messages);
        }

        [Fact]
        public void SwitchingTurnedOffIsRefused()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            Host.Config.AllowSwitching.Value = false;
            AssertRefused(player, "Set switching is turned off");
        }

        [Fact]
        public void AHitDealtBlocksSwitchingInCombat()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            Host.Config.BlockInCombat.Value = true;
            // Damage the player deals to another character counts as combat, not only damage the
            // player takes.
            new GameObject("Boar").AddComponent<Character>().Damage(new HitData { m_damage = 5f, m_attacker = player });
            AssertRefused(player, "Can't switch sets in combat");
        }

        [Fact]
        public void AHitTakenBlocksSwitchingUntilCombatTimeHasPassed()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            Host.Config.BlockInCombat.Value = true;
            // With CombatSeconds at 2, the hit starts a two-second combat window. AssertRefused
            // then runs 3 s after the refused press, so by the next press the window has passed
            // and the switch starts.
            Host.Config.CombatSeconds.Value = 2;
            player.Damage(new HitData { m_damage = 5f, m_attacker = new GameObject("Boar").AddComponent<Character>() });
            AssertRefused(player, "Can't switch sets in combat");

            Press(KeyCode.H);
            Assert.True(GearShiftApi.IsSwitching);
        }

        [Fact]
        public void AHitOnThePreviousCharacterDoesNotBlockTheNext()
        {
            Player first = SpawnLeatherWornBronzeCarried();
            // The hit lands on the first character, and BlockInCombat is turned on only after the
            // second spawn. The second character must not inherit the first one's combat time.
            first.Damage(new HitData { m_damage = 5f, m_attacker = new GameObject("Boar").AddComponent<Character>() });

            SpawnLeatherWornBronzeCarried();
            Host.Config.BlockInCombat.Value = true;
            Press(KeyCode.H);

            Assert.True(GearShiftApi.IsSwitching);
        }

        [Fact]
        public void ReadOnlySetsRefuseASwitch()
        {
            // Version 2 data loads read-only, which refuses a switch before any slot is looked at.
            Host.Spawn("v=2\nactive=0");
            Press(KeyCode.H);
            Assert.False(GearShiftApi.IsSwitching);
            Assert.Contains("These sets were saved by a newer GearShift and are read-only", Host.Messages);
        }

        [Fact]
        public void AnAttackRefusesASwitch()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            // Setting m_attacking directly simulates an attack in progress.
            player.m_attacking = true;
            AssertRefused(player, "Can't switch sets right now");
        }

        [Fact]
        public void AnotherQueuedActionRefusesASwitch()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            // An equip action already in the game's queue makes the switch refuse instead of
            // waiting behind it.
            player.QueueEquipAction(Host.Give(player, "ArmorLeatherLegs"));
            Press(KeyCode.H);
            Assert.False(GearShiftApi.IsSwitching);
            Assert.Contains("Can't switch sets right now", Host.Messages);
        }

        [Fact]
        public void MovingKeepsASwitchFromStartingAndCancelsARunningOne()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            Host.Config.CancelOnMove.Value = true;
            // With CancelOnMove on, a nonzero move direction stops a switch from starting at all.
            player.SetMoveDir(new Vector3(0f, 0f, 1f));
            Press(KeyCode.H);
            Assert.False(GearShiftApi.IsSwitching);
            Assert.Contains("Can't switch sets right now", Host.Messages);

            player.SetMoveDir(Vector3.zero);
            Press(KeyCode.H);
            // Moving for a single frame after the switch starts is enough to cancel it. The 3 s
            // that follow confirm that nothing is equipped later.
            player.SetMoveDir(new Vector3(0f, 0f, 1f));
            GameHost.RunFrame();
            player.SetMoveDir(Vector3.zero);
            GameHost.RunFor(3f);

            Assert.False(GearShiftApi.IsSwitching);
            Assert.Contains("Switch to Set 2 cancelled", Host.Messages);
            Assert.Equal(new[] { "ArmorLeatherChest", "HelmetLeather" }, Worn(player));
        }

        [Fact]
        public void OnlyDamageTakenAfterTheStartCancelsASwitch()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            Host.Config.CancelOnDamage.Value = true;
            var hit = new HitData { m_damage = 5f, m_attacker = new GameObject("Boar").AddComponent<Character>() };
            // This hit comes before the switch, and a frame runs so it lies in the past. Only the
            // same hit dealt again after the start may cancel.
            player.Damage(hit);
            GameHost.RunFrame();

            Press(KeyCode.H);
            GameHost.RunFrame();
            // The earlier hit did not stop the switch from starting or cancel it.
            Assert.True(GearShiftApi.IsSwitching);
            player.Damage(hit);
            GameHost.RunFor(3f);

            Assert.Contains("Switch to Set 2 cancelled", Host.Messages);
            Assert.Equal(new[] { "ArmorLeatherChest", "HelmetLeather" }, Worn(player));
        }

        [Fact]
        public void ANewLocalPlayerDropsTheOldPlayersSwitch()
        {
            SpawnLeatherWornBronzeCarried();
            Press(KeyCode.H);

            // Spawning a new local player drops the running switch, and the check below shows that
            // no "cancelled" message is shown for it.
            Player next = SpawnLeatherWornBronzeCarried();
            Assert.False(GearShiftApi.IsSwitching);
            Press(KeyCode.H);
            GameHost.RunFor(2.1f);

            Assert.DoesNotContain(Host.Messages, m => m.Contains("cancelled"));
            Assert.Equal(new[] { "ArmorBronzeChest", "HelmetBronze" }, Worn(next));
        }

        [Fact]
        public void UnequipPreviousSetTakesOffOnlyThePreviousSetsPieces()
        {
            // Set 1 holds the leather helmet, chest and legs; set 2 holds only the bronze chest.
            Player player = Host.Spawn(Host.Sets(0,
                new[] { "vanilla.helmet=HelmetLeather", "vanilla.chest=ArmorLeatherChest", "vanilla.legs=ArmorLeatherLegs" },
                new[] { "vanilla.chest=ArmorBronzeChest" }));
            Host.Config.UnequipPreviousSet.Value = true;
            Host.Wear(player, "HelmetLeather");
            Host.Wear(player, "ArmorLeatherChest");
            Host.Give(player, "ArmorLeatherLegs");
            // Worn before the switch: leather helmet, leather chest and bronze legs; the leather
            // legs are only carried. Set 2 takes off set 1's helmet and chest and puts on the
            // bronze chest. The bronze legs are not part of set 1, so they stay on.
            Host.Wear(player, "ArmorBronzeLegs");
            Host.Give(player, "ArmorBronzeChest");

            Press(KeyCode.H);
            GameHost.RunFor(2.1f);

            Assert.Equal(new[] { "ArmorBronzeChest", "ArmorBronzeLegs" }, Worn(player));
        }

        [Fact]
        public void ASwitchWhosePiecesAreGoneAtTheEndChangesNothing()
        {
            Player player = SpawnLeatherWornBronzeCarried();
            int completed = 0;
            Action<string> count = name => completed++;
            // Counts SwitchCompleted events. The handler is removed afterwards so other tests on
            // the shared host do not call it.
            GearShiftApi.SwitchCompleted += count;

            Press(KeyCode.H);
            // Every unequipped item, including the bronze pieces, is removed after the switch
            // starts and before its action time ends.
            foreach (ItemDrop.ItemData item in player.GetInventory().GetAllItems().Where(i => !i.m_equipped).ToList())
                player.GetInventory().RemoveItem(item);
            GameHost.RunFor(2.1f);
            GearShiftApi.SwitchCompleted -= count;

            // The switch ends without completing, the active index stays 0, and the same message
            // as a refused start is shown.
            Assert.Equal(0, completed);
            Assert.Equal(0, Host.Store.ActiveIndex);
            Assert.Contains("Nothing of Set 2 can be equipped", Host.Messages);
        }

        [Fact]
        public void ASetSkippedByOneCharacterIsNotSkippedForTheNext()
        {
            // The first character carries nothing from set 2, so set 2 is refused for it.
            string sets = Host.Sets(0, Leather, Bronze, new[] { "vanilla.legs=ArmorLeatherLegs" });
            Host.Spawn(sets);
            Press(KeyCode.H);
            Assert.Contains("Nothing of Set 2 can be equipped", Host.Messages);

            // The second character is spawned with the same saved text and given the bronze
            // helmet. The press must go to set 2 again rather than skipping it because of the
            // first character.
            Player next = GameHost.SpawnPlayer(new Dictionary<string, string> { [PersistenceAdapter.Key] = sets });
            Host.Give(next, "HelmetBronze");
            Press(KeyCode.H);
            GameHost.RunFor(1.1f);

            Assert.Contains("Switched to Set 2", Host.Messages);
        }
    }
}
