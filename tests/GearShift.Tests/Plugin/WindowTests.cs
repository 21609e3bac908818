/*
 * The set window as the host runs it: the window key, the inventory tab and Close show and hide it
 * and its position is kept; one row per visible set with a slot per column; carried items are put
 * into slots or refused; slots and sets are cleared, copied and renamed; each slot shows its
 * planned piece; read-only sets show only their notice.
 */
using System.Collections.Generic;
using System.Linq;
using HostStubs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace GearShift.Tests.Plugin
{
    /// <summary>
    /// Runs in the "Host" collection with the other host tests, one at a time, since each test
    /// changes the shared InventoryGui, config and store.
    /// </summary>
    [Collection("Host")]
    public sealed class WindowTests
    {
        /// <summary>
        /// The window is a child of InventoryGui, found by name. If it were missing, Find would
        /// return null and reading .gameObject would throw.
        /// </summary>
        private static GameObject Panel => InventoryGui.instance.transform.Find("GearShiftWindow").gameObject;

        /// <summary>
        /// Column headers, ghost slots, "Active" labels, name buttons and footer buttons are all
        /// direct children of this one content object. The helpers below filter that flat list by
        /// name or component.
        /// </summary>
        private static Transform Content => Panel.transform.Find("GearShiftContent");

        private static GameObject Tab => InventoryGui.instance.m_player.Find("GearShiftTab").gameObject;

        private static IEnumerable<GameObject> Children =>
            Enumerable.Range(0, Content.childCount).Select(i => Content.GetChild(i).gameObject);

        /// <summary>Row-major, one per row and active slot.</summary>
        private static List<InventoryElement> Ghosts =>
            Children.Where(c => c.name == "GearShiftGhost").Select(c => c.GetComponent<InventoryElement>()).ToList();

        /// <summary>
        /// Every child with a Button, in child order. NameButton takes the first entries and Footer
        /// searches by label, so the name buttons must come before the footer buttons.
        /// </summary>
        private static List<GameObject> Buttons => Children.Where(c => c.GetComponent<Button>() != null).ToList();

        /// <summary>
        /// Ghosts are row-major. With six active slots, if "vanilla.chest" is the second slot id,
        /// Ghost(1, "vanilla.chest") is index 1 * 6 + 1 = 7.
        /// </summary>
        private static InventoryElement Ghost(int row, string slotId)
        {
            int slots = GearShiftRuntime.ActiveSlotIds.Count;
            return Ghosts[row * slots + GearShiftRuntime.ActiveSlotIds.ToList().IndexOf(slotId)];
        }

        /// <summary>
        /// The colour used for the active set's tab label and for the selected set's name.
        /// </summary>
        private static Color Orange => Jotunn.Managers.GUIManager.Instance.ValheimOrange;

        private static string Label(GameObject button) => button.GetComponentInChildren<Text>().text;

        private static GameObject Footer(string label) => Buttons.Single(b => Label(b) == label);

        /// <summary>
        /// Assumes one name button per visible row, placed before any footer button among the
        /// content children.
        /// </summary>
        private static GameObject NameButton(int row) => Buttons[row];

        private static void Press(GameObject ghost, PointerEventData.InputButton button)
        {
            // A pointer-down followed by a frame, so the slot's click handling has run before the
            // test checks anything.
            GameHost.PointerDown(ghost, button);
            GameHost.RunFrame();
        }

        private static void Click(GameObject button)
        {
            GameHost.Click(button);
            GameHost.RunFrame();
        }

        /// <summary>A new player with the given sets, with the inventory and the window open.</summary>
        private static Player Open(string savedSets = null)
        {
            // Pressing J once opens both the inventory and the window, as
            // WindowKeyOpensInventoryWithWindowThenToggles checks.
            Player player = Host.Spawn(savedSets);
            GameHost.RunFrame(KeyCode.J);
            return player;
        }

        [Fact]
        public void WindowKeyOpensInventoryWithWindowThenToggles()
        {
            Host.Spawn();

            GameHost.RunFrame(KeyCode.J);
            Assert.True(InventoryGui.IsVisible());
            Assert.True(Panel.activeSelf);

            // The second J hides only the window; the inventory stays open.
            GameHost.RunFrame(KeyCode.J);
            Assert.True(InventoryGui.IsVisible());
            Assert.False(Panel.activeSelf);
        }

        [Fact]
        public void TabTogglesWindowAndNamesActiveSet()
        {
            Player player = Host.Spawn(Host.Sets(1, new[] { "vanilla.helmet=HelmetLeather" }, new[] { "vanilla.chest=ArmorBronzeChest" }));
            Host.Wear(player, "ArmorBronzeChest");
            // Show(null) opens the inventory without the window. The tab then names Set 2 in
            // orange, because that active set's chest is worn.
            InventoryGui.instance.Show(null);
            GameHost.RunFrame();
            Assert.False(Panel.activeSelf);
            Text label = Tab.GetComponentInChildren<Text>();
            Assert.Equal("Set 2", label.text);
            Assert.Equal(Orange, label.color);

            Click(Tab);
            Assert.True(Panel.activeSelf);
            Click(Tab);
            Assert.False(Panel.activeSelf);
        }

        [Fact]
        public void TabOffsetSettingsMoveTheTabAtOnce()
        {
            Host.Spawn();
            RectTransform tab = (RectTransform)Tab.transform;
            Vector2 docked = tab.anchoredPosition;

            // No frame runs between the setting change and the assertion, so the tab must move as
            // soon as the values change: docked position plus (15, -40).
            Host.Config.InventoryButtonOffsetX.Value = 15f;
            Host.Config.InventoryButtonOffsetY.Value = -40f;

            Assert.Equal(docked + new Vector2(15f, -40f), tab.anchoredPosition);
            // The tab's ButtonSfx has no select sound prefab.
            Assert.Null(Tab.GetComponent<ButtonSfx>().m_selectSfxPrefab);
        }

        [Fact]
        public void TabTurnsBeigeOnceActiveSetIsNoLongerWorn()
        {
            Player player = Host.Spawn(Host.Sets(0, new[] { "vanilla.chest=ArmorBronzeChest" }));
            ItemDrop.ItemData chest = Host.Wear(player, "ArmorBronzeChest");
            InventoryGui.instance.Show(null);
            GameHost.RunFrame();

            // Once the active set's only piece is taken off, the next frame turns the tab label
            // beige.
            player.UnequipItem(chest);
            GameHost.RunFrame();

            Assert.Equal(Jotunn.Managers.GUIManager.Instance.ValheimBeige, Tab.GetComponentInChildren<Text>().color);
        }

        [Fact]
        public void CloseHidesWindow()
        {
            Open();

            // Close hides the window only; the inventory stays open.
            Click(Footer("Close"));

            Assert.True(InventoryGui.IsVisible());
            Assert.False(Panel.activeSelf);
        }

        [Fact]
        public void ClosingInventoryKeepsPositionAndSettingMovesWindow()
        {
            Open();
            var rect = (RectTransform)Panel.transform;
            // The window is moved by hand. Hiding the inventory then writes that position into the
            // config.
            rect.anchoredPosition = new Vector2(120f, -50f);

            InventoryGui.instance.Hide();
            GameHost.RunFrame();
            Assert.Equal(120f, Host.Config.WindowPositionX.Value);
            Assert.Equal(-50f, Host.Config.WindowPositionY.Value);

            // Changing the setting moves the window at once. Only X changes, so Y stays at -50.
            Host.Config.WindowPositionX.Value = -80f;
            Assert.Equal(new Vector2(-80f, -50f), rect.anchoredPosition);

            // Reopening the inventory alone leaves the window closed.
            InventoryGui.instance.Show(null);
            GameHost.RunFrame();
            Assert.False(Panel.activeSelf);
        }

        [Fact]
        public void PositionSettingOffScreenIsPulledBackInside()
        {
            Open();
            var rect = (RectTransform)Panel.transform;

            // An X far outside the screen is clamped to the edge.
            Host.Config.WindowPositionX.Value = 5000f;

            // The limit is half the difference between the parent's and the window's widths. For
            // example, a parent 1920 wide and a window 600 wide give 660, so 5000 becomes 660.
            float maxX = (((RectTransform)rect.parent).rect.width - rect.rect.width) / 2f;
            Assert.Equal(maxX, rect.anchoredPosition.x);
        }

        [Fact]
        public void RowPerSetColumnPerSlotActiveLabelAndNameSelects()
        {
            // Two saved sets are padded to three rows, and set 2 (index 1) is active.
            Open(Host.Sets(1, new[] { "vanilla.helmet=HelmetLeather" }, new[] { "vanilla.chest=ArmorBronzeChest" }));
            int slots = GearShiftRuntime.ActiveSlotIds.Count;

            Assert.Equal(3 * slots, Ghosts.Count);
            // The first `slots` children are the column headers. The first six must read Head,
            // Chest, Legs, Cape, Utility, Trinket in that order.
            var headers = Children.Take(slots).Select(c => c.GetComponent<Text>().text).ToList();
            Assert.Equal(new[] { "Head", "Chest", "Legs", "Cape", "Utility", "Trinket" }, headers.Take(6));
            // Each ghost in row 0 sits at the same x as its column header.
            for (int col = 0; col < slots; col++)
            {
                Assert.Equal(((RectTransform)Content.GetChild(col)).anchoredPosition.x,
                    ((RectTransform)Ghosts[col].transform).anchoredPosition.x);
            }
            // Each row has an "Active" label, and only the active set 2's label is shown.
            var active = Children.Where(c => c.GetComponent<Text>()?.text == "Active").ToList();
            Assert.Equal(new[] { false, true, false }, active.Select(a => a.activeSelf));
            Assert.Equal(new[] { "Set 1", "Set 2", "Set 3" }, Enumerable.Range(0, 3).Select(r => Label(NameButton(r))));

            // Clicking a name selects that set. Afterwards only the selected row's name is orange,
            // even though set 2 is still active.
            Click(NameButton(2));
            Assert.Equal(new[] { false, false, true },
                Enumerable.Range(0, 3).Select(r => NameButton(r).GetComponentInChildren<Text>().color == Orange));
        }

        [Fact]
        public void LoweredSetCountHidesRowsAndSelectionFallsBackToActiveSet()
        {
            Open(Host.Sets(1, new[] { "vanilla.helmet=HelmetLeather" }, new[] { "vanilla.chest=ArmorBronzeChest" }));
            Click(NameButton(2));

            // Lowering the count hides row 3, and the selection on it falls back to the active row
            // 1. The store keeps all three sets, so no data is dropped.
            Host.Config.SetCount.Value = 2;
            GameHost.RunFrame();

            Assert.Equal(2 * GearShiftRuntime.ActiveSlotIds.Count, Ghosts.Count);
            Assert.Equal(Orange, NameButton(1).GetComponentInChildren<Text>().color);
            Assert.Equal(3, Host.Store.Sets.Count);
        }

        [Fact]
        public void LanguageChangeRetranslatesTitleAndColumns()
        {
            Open();
            // Norwegian words for the title and the helmet column. The finally block restores
            // English for later tests.
            Localization.AddWord("Norsk", "gearshift_window_title", "Utstyr");
            Localization.AddWord("Norsk", "gearshift_slot_helmet", "Hode");

            Localization.instance.SetLanguage("Norsk");
            try
            {
                GameHost.RunFrame();
                Assert.Equal("Utstyr", Panel.transform.Find("GearShiftTitle").GetComponent<TMPro.TMP_Text>().text);
                Assert.Equal("Hode", Content.GetChild(0).GetComponent<Text>().text);
            }
            finally
            {
                Localization.instance.SetLanguage("English");
                GameHost.RunFrame();
            }
        }

        [Fact]
        public void CarriedItemGoesIntoClickedSlotAndDragEnds()
        {
            Player player = Open();
            ItemDrop.ItemData helmet = Host.Give(player, "HelmetBronze");
            // BeginDrag puts the bronze helmet on the cursor, as if picked up from the player's
            // inventory.
            InventoryGui.instance.BeginDrag(helmet, player.GetInventory());

            // A left press on row 1's helmet ghost stores the prefab in Set 2, ends the drag,
            // saves to the player's data and shows the icon.
            Press(Ghost(1, "vanilla.helmet").gameObject, PointerEventData.InputButton.Left);

            Assert.Equal("HelmetBronze", Host.Store.Sets[1].Get("vanilla.helmet").PrefabName);
            Assert.Null(InventoryDrag.Carried(InventoryGui.instance));
            Assert.Contains("HelmetBronze", player.m_customData[PersistenceAdapter.Key]);
            Assert.True(Ghost(1, "vanilla.helmet").m_icon.enabled);
        }

        [Fact]
        public void ItemFromContainerOrNotFittingIsRefusedAndStaysCarried()
        {
            Player player = Open();
            // A separate 4 by 2 inventory stands in for a container. Its items must be refused
            // even if they fit the slot.
            var chest = new Inventory("Chest", null, 4, 2);
            ItemDrop.ItemData fromChest = GameHost.Give(chest, "HelmetBronze");
            InventoryGui.instance.BeginDrag(fromChest, chest);
            Press(Ghost(0, "vanilla.helmet").gameObject, PointerEventData.InputButton.Left);

            Assert.Contains("Only items from your own inventory can be added", Host.Messages);
            Assert.Same(fromChest, InventoryDrag.Carried(InventoryGui.instance));

            ItemDrop.ItemData helmet = Host.Give(player, "HelmetLeather");
            InventoryGui.instance.BeginDrag(helmet, player.GetInventory());
            // A leather helmet pressed onto a chest slot is refused by slot type and stays on the
            // cursor.
            Press(Ghost(0, "vanilla.chest").gameObject, PointerEventData.InputButton.Left);

            Assert.Contains("Leather helmet doesn't fit this slot", Host.Messages);
            Assert.Same(helmet, InventoryDrag.Carried(InventoryGui.instance));
            // Neither refusal wrote anything into set 1, in any active slot.
            Assert.False(Host.Store.Sets[0].HasEntryIn(GearShiftRuntime.ActiveSlotIds));
        }

        [Fact]
        public void RightClickClearsSlot()
        {
            Open(Host.Sets(1, new[] { "vanilla.helmet=HelmetLeather" }, new[] { "vanilla.chest=ArmorBronzeChest", "vanilla.helmet=HelmetBronze" }));
            InventoryElement ghost = Ghost(1, "vanilla.helmet");
            // Red drop focus marks a planned piece that is not carried; this set's bronze helmet
            // was never given.
            Assert.Equal(Color.red, ghost.m_dropFocus.color);

            // A right press clears only this slot. The chest entry stays, and the icon and the red
            // marker go away.
            Press(ghost.gameObject, PointerEventData.InputButton.Right);

            Assert.Null(Host.Store.Sets[1].Get("vanilla.helmet"));
            Assert.NotNull(Host.Store.Sets[1].Get("vanilla.chest"));
            Assert.False(ghost.m_icon.enabled);
            Assert.Equal(Color.clear, ghost.m_dropFocus.color);
        }

        [Fact]
        public void CopyEquippedCapturesWornIntoSelectedSet()
        {
            Player player = Open();
            Host.Wear(player, "HelmetBronze");
            Host.Wear(player, "ArmorLeatherLegs");

            // Selecting set 3 first makes Copy equipped write into it, not into the active set.
            // The legs ghost then shows the equipped marker.
            Click(NameButton(2));
            Click(Footer("Copy equipped"));

            Assert.Equal("HelmetBronze", Host.Store.Sets[2].Get("vanilla.helmet").PrefabName);
            Assert.Equal("ArmorLeatherLegs", Host.Store.Sets[2].Get("vanilla.legs").PrefabName);
            Assert.True(Ghost(2, "vanilla.legs").m_equiped.enabled);
        }

        [Fact]
        public void RenameOpensTextInputAndRenamesSelectedSet()
        {
            Open();
            Click(NameButton(1));

            Click(Footer("Rename"));
            Assert.True(TextInput.IsVisible());
            // OnEnter stands in for typing the name and confirming. The rename applies to the set
            // selected when Rename was pressed.
            TextInput.instance.OnEnter("Scout");
            GameHost.RunFrame();

            Assert.Equal("Scout", Host.Store.Sets[1].Name);
            Assert.Equal("Scout", Label(NameButton(1)));
        }

        [Fact]
        public void RenameTypedForAnotherCharacterIsDropped()
        {
            Open();
            Click(NameButton(0));
            Click(Footer("Rename"));

            // A new character is spawned while the prompt is open, so the entered name must
            // neither rename the old set nor be saved to the new character.
            Player other = Host.Spawn();
            TextInput.instance.OnEnter("Scout");

            Assert.Equal(string.Empty, Host.Store.Sets[0].Name);
            Assert.False(other.m_customData.ContainsKey(PersistenceAdapter.Key));
        }

        [Fact]
        public void ClearAsksAndClearsOnlyOnYes()
        {
            Open(Host.Sets(1, new[] { "vanilla.helmet=HelmetLeather" }, new[] { "vanilla.chest=ArmorBronzeChest" }));
            Click(NameButton(0));

            Click(Footer("Clear"));
            ((YesNoPopup)UnifiedPopup.Top()).Answer(false);
            // Answering No closes the popup and leaves set 1 unchanged.
            Assert.False(UnifiedPopup.IsVisible());
            Assert.NotNull(Host.Store.Sets[0].Get("vanilla.helmet"));

            Click(Footer("Clear"));
            ((YesNoPopup)UnifiedPopup.Top()).Answer(true);
            Assert.False(UnifiedPopup.IsVisible());
            Assert.Null(Host.Store.Sets[0].Get("vanilla.helmet"));
            // Clearing set 1 while set 2 is active leaves the active index at 1.
            Assert.Equal(1, Host.Store.ActiveIndex);
        }

        [Fact]
        public void ClosingInventoryWithdrawsClearPrompt()
        {
            Open(Host.Sets(0, new[] { "vanilla.helmet=HelmetLeather" }));
            Click(NameButton(0));
            Click(Footer("Clear"));

            // Hiding the inventory withdraws the popup without clearing, as if no answer was
            // given.
            InventoryGui.instance.Hide();
            GameHost.RunFrame();

            Assert.False(UnifiedPopup.IsVisible());
            Assert.NotNull(Host.Store.Sets[0].Get("vanilla.helmet"));
        }

        [Fact]
        public void EditDuringSwitchCancelsItAndQueuedMarkerShows()
        {
            Player player = Open(Host.Sets(0, new[] { "vanilla.helmet=HelmetLeather" }, new[] { "vanilla.helmet=HelmetBronze", "vanilla.chest=ArmorBronzeChest" }));
            ItemDrop.ItemData bronze = Host.Give(player, "HelmetBronze");
            Host.Give(player, "ArmorBronzeChest");

            // H starts a switch to set 2. Its helmet ghost shows the queued marker, and the active
            // row's helmet does not.
            GameHost.RunFrame(KeyCode.H);
            Assert.True(EquipAdapter.IsSwitching);
            Assert.True(Ghost(1, "vanilla.helmet").m_queued.enabled);
            Assert.False(Ghost(0, "vanilla.helmet").m_queued.enabled);

            // Editing the target set while the switch runs cancels it and removes the queued
            // markers. The 3 s that follow confirm the bronze helmet is never put on.
            Press(Ghost(1, "vanilla.chest").gameObject, PointerEventData.InputButton.Right);
            Assert.False(EquipAdapter.IsSwitching);
            Assert.Contains("Switch to Set 2 cancelled", Host.Messages);
            Assert.False(Ghost(1, "vanilla.helmet").m_queued.enabled);
            GameHost.RunFor(3f);
            Assert.False(bronze.m_equipped);
        }

        [Fact]
        public void QueuedMarkerShowsOnActiveRowForPiecesTakenOff()
        {
            Player player = Open(Host.Sets(0, new[] { "vanilla.cape=CapeDeerHide" }, new[] { "vanilla.chest=ArmorBronzeChest" }));
            // With UnequipPreviousSet on, the active set's cape is also planned to come off.
            Host.Config.UnequipPreviousSet.Value = true;
            Host.Wear(player, "CapeDeerHide");
            Host.Give(player, "ArmorBronzeChest");

            GameHost.RunFrame(KeyCode.H);

            // The queued marker appears on the active row for the piece being taken off, as well
            // as on the target row for the piece being put on.
            Assert.True(Ghost(0, "vanilla.cape").m_queued.enabled);
            Assert.True(Ghost(1, "vanilla.chest").m_queued.enabled);
        }

        [Fact]
        public void ClearingLastEntryOfActiveSetLeavesNoneActive()
        {
            Open(Host.Sets(0, new[] { "vanilla.helmet=HelmetLeather" }));

            // Clearing the only entry of the active set leaves no active set. No "Active" label is
            // shown, and the tab falls back to "Gear Sets".
            Press(Ghost(0, "vanilla.helmet").gameObject, PointerEventData.InputButton.Right);

            Assert.Equal(-1, Host.Store.ActiveIndex);
            Assert.DoesNotContain(Children, c => c.GetComponent<Text>()?.text == "Active" && c.activeSelf);
            Assert.Equal("Gear Sets", Tab.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void GhostSlotsShowPlannedPieces()
        {
            // Replace changes the saved chest entry's "\t1" field to "\t3". The slot then shows
            // that value as quality 3.
            Player player = Open(Host.Sets(0, new[]
            {
                "vanilla.helmet=HelmetLeather", "vanilla.chest=ArmorLeatherChest", "vanilla.legs=ArmorLeatherLegs", "vanilla.cape=CapeDeerHide",
            }).Replace("ArmorLeatherChest\t1", "ArmorLeatherChest\t3"));
            Host.Wear(player, "HelmetLeather");
            // At quality 3, a durability of 150 shows as a bar value of 0.5, so 150 is half of
            // that item's maximum.
            Host.Give(player, "ArmorLeatherChest", 3).m_durability = 150f;
            Host.Give(player, "CapeDeerHide").m_durability = 0f;
            GameHost.RunFrame();

            InventoryElement worn = Ghost(0, "vanilla.helmet");
            Assert.True(worn.m_equiped.enabled);
            Assert.Equal("HelmetLeather_icon", worn.m_icon.sprite.name);
            Assert.Equal(Color.clear, worn.m_dropFocus.color);

            InventoryElement chest = Ghost(0, "vanilla.chest");
            Assert.False(chest.m_equiped.enabled);
            Assert.Equal("3", chest.m_quality.text);
            Assert.True(chest.m_durability.gameObject.activeSelf);
            Assert.Equal(0.5f, chest.m_durability.m_value);
            Assert.Equal("$item_chest_leather", chest.m_tooltip.m_topic);
            Assert.Contains("Quality: 3", chest.m_tooltip.m_text);

            // The legs are planned but not carried. The slot is red and still shows the planned
            // icon, without a durability bar.
            InventoryElement missing = Ghost(0, "vanilla.legs");
            Assert.Equal(Color.red, missing.m_dropFocus.color);
            Assert.Equal("ArmorLeatherLegs_icon", missing.m_icon.sprite.name);
            Assert.False(missing.m_durability.gameObject.activeSelf);

            InventoryElement broken = Ghost(0, "vanilla.cape");
            Assert.Equal(Color.clear, broken.m_dropFocus.color);
            Assert.True(broken.m_durability.gameObject.activeSelf);
            // Over eight frames, the broken cape's bar colour switches between red and clear, so
            // both colours are seen.
            var colors = new HashSet<Color>();
            for (int i = 0; i < 8; i++)
            {
                GameHost.RunFrame();
                colors.Add(broken.m_durability.m_color);
            }
            Assert.Equal(new HashSet<Color> { Color.red, Color.clear }, colors);

            // An empty slot has no icon, and its tooltip topic is the column name.
            InventoryElement empty = Ghost(0, "vanilla.utility");
            Assert.False(empty.m_icon.enabled);
            Assert.Equal("Utility", empty.m_tooltip.m_topic);
        }

        [Fact]
        public void ReadOnlySetsShowNoticeAndNothingToEdit()
        {
            // Read-only sets still open the window, but only with the notice: no ghosts and no
            // buttons.
            Open("v=2\nactive=0\nset=Future");

            Assert.True(Panel.activeSelf);
            Assert.Contains(Children, c => c.GetComponent<Text>()?.text == "These sets were saved by a newer GearShift and are read-only");
            Assert.Empty(Ghosts);
            Assert.Empty(Buttons);

            // The next character's writable sets replace the notice with rows.
            Open();
            // Three rows for the new character's writable sets, and no read-only notice left over.
            Assert.Equal(3 * GearShiftRuntime.ActiveSlotIds.Count, Ghosts.Count);
            Assert.DoesNotContain(Children, c => c.GetComponent<Text>()?.text.Contains("read-only") == true);
        }

        [Fact]
        public void RaisedSetCountAddsSets()
        {
            Open();

            // Raising SetCount to 5 grows the store to five sets, and each set gets a row after
            // the next frame.
            Host.Config.SetCount.Value = 5;
            GameHost.RunFrame();

            Assert.Equal(5, Host.Store.Sets.Count);
            Assert.Equal(5 * GearShiftRuntime.ActiveSlotIds.Count, Ghosts.Count);
        }
    }
}
