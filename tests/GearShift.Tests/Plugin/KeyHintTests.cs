/*
 * The HUD key hints as the host runs them: the window-key and next-set hints in both inventory
 * bars and the next-set hint in the combat bar, hidden while their key is unbound or switching is
 * off, each naming its key and following a rebinding.
 */
using System.Linq;
using HostStubs;
using UnityEngine;
using Xunit;

namespace GearShift.Tests.Plugin
{
    [Collection("Host")]
    public sealed class KeyHintTests
    {
        /// <summary>
        /// Looks the entry up by name under the bar's "Keyboard" child. It returns null instead of
        /// throwing when the entry is missing, so the combat check can assert that an entry was
        /// never added.
        /// </summary>
        private static GameObject Entry(GameObject bar, string name)
        {
            Transform entry = bar.transform.Find("Keyboard/" + name);
            return entry == null ? null : entry.gameObject;
        }

        /// <summary>
        /// Passing true includes inactive children, so the label of a hidden hint can still be
        /// read. First throws if no TMP_Text child has the given object name.
        /// </summary>
        private static string Text(GameObject entry, string label) =>
            entry.GetComponentsInChildren<TMPro.TMP_Text>(true).First(t => t.gameObject.name == label).text;

        /// <summary>
        /// Lists the plain inventory bar and the bar shown with a container open. Both must carry
        /// the same two hints.
        /// </summary>
        private static GameObject[] InventoryBars =>
            new[] { KeyHints.instance.m_inventoryHints, KeyHints.instance.m_inventoryWithContainerHints };

        [Fact]
        public void HintsAppearInTheirBarsWithKeyNames()
        {
            // The other tests press J to open the window and H to cycle sets, and the key labels
            // below are expected to match those bindings.
            Host.Spawn();

            foreach (GameObject bar in InventoryBars)
            {
                GameObject sets = Entry(bar, "GearShiftSets");
                Assert.True(sets.activeSelf);
                Assert.Equal("Gear sets", Text(sets, "Text"));
                Assert.Equal("J", Text(sets, "Key"));
                GameObject next = Entry(bar, "GearShiftNextSet");
                Assert.True(next.activeSelf);
                Assert.Equal("Next set", Text(next, "Text"));
                Assert.Equal("H", Text(next, "Key"));
            }
            // The combat bar must not hold a window-key entry at all, not even a hidden one; only
            // the next-set hint is added there.
            GameObject combat = KeyHints.instance.m_combatHints;
            Assert.Null(Entry(combat, "GearShiftSets"));
            Assert.True(Entry(combat, "GearShiftNextSet").activeSelf);
            Assert.Equal("H", Text(Entry(combat, "GearShiftNextSet"), "Key"));
        }

        [Fact]
        public void UnboundKeyOrSwitchingOffHidesHint()
        {
            Host.Spawn();
            GameObject bar = KeyHints.instance.m_inventoryHints;

            // With both keys set to KeyCode.None, the hints change only after a frame runs, so
            // visibility is checked after RunFrame.
            Host.Config.WindowKey.Value = KeyCode.None;
            Host.Config.CycleKey.Value = KeyCode.None;
            GameHost.RunFrame();
            Assert.False(Entry(bar, "GearShiftSets").activeSelf);
            Assert.False(Entry(bar, "GearShiftNextSet").activeSelf);

            // The cycle key is bound again so that switching being turned off is the only reason
            // left to hide the next-set hint.
            Host.Config.CycleKey.Value = KeyCode.H;
            Host.Config.AllowSwitching.Value = false;
            GameHost.RunFrame();
            Assert.False(Entry(bar, "GearShiftNextSet").activeSelf);
        }

        [Fact]
        public void HintsFollowRebindingOfEachKey()
        {
            Host.Spawn();
            GameObject bar = KeyHints.instance.m_inventoryWithContainerHints;

            // Rebinding the window key must change only its own hint; the next-set hint still
            // reads "H".
            Host.Config.WindowKey.Value = KeyCode.Alpha1;
            GameHost.RunFrame();
            Assert.Equal("1", Text(Entry(bar, "GearShiftSets"), "Key"));
            Assert.Equal("H", Text(Entry(bar, "GearShiftNextSet"), "Key"));

            // A mouse button gets a readable name rather than its KeyCode name: Mouse1 is shown as
            // "Right mouse button".
            Host.Config.CycleKey.Value = KeyCode.Mouse1;
            GameHost.RunFrame();
            Assert.Equal("1", Text(Entry(bar, "GearShiftSets"), "Key"));
            Assert.Equal("Right mouse button", Text(Entry(bar, "GearShiftNextSet"), "Key"));
        }

        [Fact]
        public void LanguageChangeRewritesHints()
        {
            Host.Spawn();
            // Swedish words for both hint tokens are added before the language change, so the
            // hints have to be read again from Localization to pass.
            Localization.AddWord("Svenska", "gearshift_hint_sets", "Utrustning");
            Localization.AddWord("Svenska", "gearshift_hint_next_set", "Nästa");

            Localization.instance.SetLanguage("Svenska");
            try
            {
                GameHost.RunFrame();
                GameObject combat = KeyHints.instance.m_combatHints;
                Assert.Equal("Utrustning", Text(Entry(KeyHints.instance.m_inventoryHints, "GearShiftSets"), "Text"));
                Assert.Equal("Nästa", Text(Entry(combat, "GearShiftNextSet"), "Text"));
            }
            finally
            {
                // Restoring English and running a frame in finally keeps later tests on the shared
                // host in English even when an assertion above fails.
                Localization.instance.SetLanguage("English");
                GameHost.RunFrame();
            }
        }
    }
}
