/*
 * Keeps a loadout editor panel in step with the game's inventory screen, driven by a per-frame
 * poll rather than by patches. Tick builds the panel when a new InventoryGui appears, follows
 * language and local-inventory changes, shows the panel only while both the inventory is visible
 * and the open flag is set, and redraws when the shared dirty flag is up. Refresh fills the rows
 * and calls Layout to rebuild geometry only when the row count, slot count or read-only state
 * changes. Every edit handler ends in Commit, which cancels queued transfers, saves and marks
 * dirty. The panel position goes to config when the window hides and comes back through
 * ApplyPosition.
 */
using System;
using System.Collections.Generic;
using GearShift.Core;
using Jotunn.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GearShift
{
    /// <summary>
    /// Floating set editor, opened from the tab docked on the player inventory panel.
    /// It lives on the root <see cref="InventoryGui"/>'s canvas and is only ever shown
    /// while the inventory is visible. Visibility is polled (<see cref="Tick"/>) rather
    /// than patched, and the window builds itself lazily from game templates.
    /// </summary>
    internal static class GearShiftWindow
    {
        /// <summary>
        /// Width of each row's name button; the slot grid and its column headers start NameColumn +
        /// 30 px from the left edge.
        /// </summary>
        private const float NameColumn = 150f;
        /// <summary>
        /// Right margin in the width sum, and also the height and downward offset of each row's
        /// active label.
        /// </summary>
        private const float Padding = 20f;
        private const float Header = 50f;
        /// <summary>
        /// Height reserved below the rows for the two lines of footer buttons placed at 70 and 30
        /// px above the bottom edge.
        /// </summary>
        private const float Footer = 100f;
        /// <summary>
        /// Vertical gap added to the game's slot spacing between consecutive set rows.
        /// </summary>
        private const float RowGap = 10f;
        private const float ColumnHeader = 22f;

        /// <summary>
        /// Resting width. The window grows rightward when there are more slots than fit.
        /// </summary>
        private const float MinWidth = 590f;

        /// <summary>
        /// Height at creation. Layout resizes the panel from the grid's live
        /// <c>m_elementSpace</c> instead of hardcoded numbers.
        /// </summary>
        private const float InitialHeight = 300f;

        /// <summary>
        /// The InventoryGui the current panel was built on; Tick rebuilds when the live instance
        /// differs.
        /// </summary>
        private static InventoryGui _gui;
        private static GameObject _panel;
        /// <summary>
        /// Child of the panel that Layout empties and refills, so the title survives every
        /// re-layout.
        /// </summary>
        private static GameObject _content;
        private static GameObject _inventoryButton;
        /// <summary>
        /// What the player asked for; the panel is actually shown only when this and inventory
        /// visibility are both true.
        /// </summary>
        private static bool _open;
        /// <summary>
        /// Set by inventory events, edits, selection, language and pending-target changes; consumed
        /// by Tick only while the inventory is visible, so changes made while it is hidden collapse
        /// into one redraw.
        /// </summary>
        private static bool _dirty;
        /// <summary>
        /// Once set by a caught exception, Tick returns immediately on every later frame.
        /// </summary>
        private static bool _broken;
        /// <summary>
        /// Previous frame's inventory visibility, used to catch the frame on which the inventory
        /// closes.
        /// </summary>
        private static bool _wasInventoryVisible;

        /// <summary>
        /// The clear confirmation sits on the shared popup stack, on top of this window,
        /// so "is our popup up" is tracked here.
        /// </summary>
        private static bool _confirmShown;
        /// <summary>
        /// Up only while SavePosition writes config, so ApplyPosition can ignore the change events
        /// those writes raise.
        /// </summary>
        private static bool _savingPosition;
        /// <summary>
        /// Geometry last built by Layout; -1 counts never match a real state, so they force a
        /// rebuild on the next Refresh.
        /// </summary>
        private static bool _builtReadOnly;
        private static int _builtRows = -1;
        private static int _builtSlots = -1;
        /// <summary>
        /// Selected row, -1 for none; Refresh moves it back into range whenever it falls outside
        /// the row count.
        /// </summary>
        private static int _selected = -1;
        /// <summary>
        /// Pending equip target shown by the last redraw, compared each frame against EquipAdapter.
        /// </summary>
        private static int _shownPending = -1;
        /// <summary>
        /// The inventory whose m_onChanged currently holds OnInventoryChanged.
        /// </summary>
        private static Inventory _watchedInventory;
        /// <summary>
        /// Row-major: the ghost for row r and column c sits at index r * slotCount + c, matching
        /// the indexing in Refresh.
        /// </summary>
        private static readonly List<GhostSlot> Slots = new List<GhostSlot>();
        /// <summary>
        /// One name label and one active label per row, indexed by row.
        /// </summary>
        private static readonly List<Text> Names = new List<Text>();
        private static readonly List<GameObject> ActiveLabels = new List<GameObject>();
        private static TMP_Text _titleText;
        /// <summary>
        /// Null until the first language is read, so the first reading is recorded and never counts
        /// as a change.
        /// </summary>
        private static string _language;
        /// <summary>
        /// One delegate instance is both added to and removed from m_onChanged, so unsubscribing
        /// always matches the earlier subscription.
        /// </summary>
        private static readonly Action OnInventoryChanged = MarkDirty;

        /// <summary>
        /// Only flags a redraw; the work happens on the next Tick while the inventory is visible.
        /// </summary>
        public static void MarkDirty()
        {
            _dirty = true;
        }

        /// <summary>
        /// Flips the request only; Tick applies it on the next frame and only while the inventory
        /// is visible.
        /// </summary>
        public static void Toggle()
        {
            _open = !_open;
        }

        /// <summary>
        /// The window panel exists and is active.
        /// </summary>
        public static bool IsShown => _panel != null && _panel.activeSelf;

        /// <summary>
        /// The clear confirmation is up.
        /// </summary>
        public static bool IsConfirmShown => _confirmShown && UnifiedPopup.IsVisible();

        /// <summary>
        /// Drops the confirm-shown bookkeeping and pops the prompt off the popup stack.
        /// </summary>
        public static void CancelConfirm()
        {
            // Returns when the confirm is not ours, so another feature's popup on the shared stack
            // is never popped.
            if (!_confirmShown)
            {
                return;
            }

            // Cleared before popping, so a second call, such as the popup's own no handler,
            // returns at the guard above.
            _confirmShown = false;

            if (UnifiedPopup.IsVisible())
            {
                UnifiedPopup.Pop();
            }
        }

        /// <summary>
        /// Also the Close button's action; the panel hides on the next Tick.
        /// </summary>
        public static void Close()
        {
            _open = false;
        }

        /// <summary>
        /// Opens the inventory together with the window, or toggles the window when the
        /// inventory is already visible.
        /// </summary>
        public static void OpenWithInventory()
        {
            InventoryGui gui = InventoryGui.instance;

            if (gui == null)
            {
                return;
            }

            if (!InventoryGui.IsVisible())
            {
                // After showing the inventory, setting _open lets the next Tick show the window
                // beside it.
                gui.Show(null, 1);
                _open = true;
            }
            else
            {
                Toggle();
            }
        }

        /// <summary>
        /// Drives the window. Exception-contained: a failure disables the window
        /// instead of throwing every frame.
        /// </summary>
        public static void Tick()
        {
            try
            {
                // A window that failed once stays off; nothing here clears this flag.
                if (_broken)
                {
                    return;
                }

                InventoryGui gui = InventoryGui.instance;

                if (gui == null)
                {
                    // Forgetting the instance makes the next InventoryGui, even one equal to a
                    // reused reference, go through Build again.
                    _gui = null;

                    return;
                }

                // Also rebuilds when the panel object was destroyed under a live InventoryGui.
                if (gui != _gui || _panel == null)
                {
                    Build(gui);
                }

                WatchLanguage();

                bool invOpen = InventoryGui.IsVisible();

                // The inventory closed this frame: keep the position and drop the request, so
                // reopening the inventory alone leaves the window closed until toggled again.
                if (_wasInventoryVisible && !invOpen)
                {
                    SavePosition();
                    _open = false;
                }

                _wasInventoryVisible = invOpen;

                WatchInventory();

                bool shouldShow = invOpen && _open;

                // A hidden window must not keep a live clear prompt that could still be answered.
                if (!shouldShow)
                {
                    CancelConfirm();
                }

                // Acts only on a change of state, so clamping and saving run once per transition
                // rather than every frame.
                if (_panel != null && _panel.activeSelf != shouldShow)
                {
                    _panel.SetActive(shouldShow);

                    if (shouldShow)
                    {
                        KeepOnScreen();
                        // The content may be stale after being hidden, so the first shown frame
                        // always redraws.
                        _dirty = true;
                    }
                    else
                    {
                        SavePosition();
                    }
                }

                // Highlights must follow the pending target even when nothing else changed.
                int pendingNow = EquipAdapter.PendingTargetIndex;

                if (pendingNow != _shownPending)
                {
                    _shownPending = pendingNow;
                    _dirty = true;
                }

                if (invOpen && _dirty)
                {
                    // Cleared before redrawing, so anything that marks dirty during the redraw
                    // triggers one more pass next frame.
                    _dirty = false;

                    Player player = Player.m_localPlayer;

                    // No snapshot without a player or a loaded store; Refresh then works from an
                    // empty item list.
                    InventorySnapshot snap = player == null || !PersistenceAdapter.IsLoaded
                        ? null
                        : InventorySnapshot.Take(player);

                    // The tab is docked on the player panel, so it shows whenever the
                    // inventory is visible — not only while this window is open.
                    RefreshTab(snap);

                    if (shouldShow)
                    {
                        Refresh(snap);
                    }
                }

                // Runs every frame the window is shown, independent of the dirty flag.
                if (shouldShow)
                {
                    foreach (GhostSlot slot in Slots)
                    {
                        slot.Blink();
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception once, withdraws any prompt and hides the panel; the _broken
                // flag stops every later frame.
                Log.Error("GearShift window failed: " + e);

                CancelConfirm();
                _broken = true;

                if (_panel != null)
                {
                    _panel.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The title is retranslated when the selected language changes. Action labels
        /// go through the dirty-driven Refresh, so forcing a rebuild retranslates them.
        /// </summary>
        private static void WatchLanguage()
        {
            if (Localization.instance == null)
            {
                return;
            }

            string current = Localization.instance.GetSelectedLanguage();

            // Called every frame, so the common case returns here on an unchanged language.
            if (current == _language)
            {
                return;
            }

            bool languageChanged = _language != null;
            _language = current;

            if (!languageChanged)
            {
                return;
            }

            // The title is the only text not recreated by Layout, so it is retranslated in place.
            if (_titleText != null)
            {
                _titleText.text = Notifier.Localize("$gearshift_window_title");
            }

            // Action names are built per refresh, so forcing one retranslates them.
            _builtRows = -1;
            _dirty = true;
        }

        /// <summary>
        /// Follows the local player's inventory so that its changes mark the window dirty.
        /// </summary>
        private static void WatchInventory()
        {
            Player player = Player.m_localPlayer;
            Inventory inventory = player == null ? null : player.GetInventory();

            // On a change of player or inventory, the handler moves from the old inventory to the
            // new one and a redraw is flagged, since the contents being shown changed.
            if (inventory != _watchedInventory)
            {
                if (_watchedInventory != null)
                {
                    _watchedInventory.m_onChanged -= OnInventoryChanged;
                }

                if (inventory != null)
                {
                    inventory.m_onChanged += OnInventoryChanged;
                }

                _watchedInventory = inventory;
                _dirty = true;
            }
        }

        private static void Build(InventoryGui gui)
        {
            _gui = gui;
            // Reset so the first Refresh on the new panel runs Layout.
            _builtRows = -1;
            _builtSlots = -1;
            // The old controls belonged to the previous panel; dropping them keeps the lists in
            // step with the controls Layout will create.
            Slots.Clear();
            Names.Clear();
            ActiveLabels.Clear();
            _dirty = true;

            GearShiftConfig config = GearShiftRuntime.Config;

            // Center-anchored, with the saved config position used as the offset from the parent's
            // center; the 400 px width lasts only until Layout sizes the panel.
            _panel = GUIManager.Instance.CreateWoodpanel(
                gui.transform,
                new Vector2(0.5f, 0.5f),
                new Vector2(0.5f, 0.5f),
                new Vector2(config.WindowPositionX.Value, config.WindowPositionY.Value),
                400f,
                InitialHeight,
                true);
            _panel.name = "GearShiftWindow";

            // Drawn above the inventory's other panels.
            _panel.transform.SetAsLastSibling();
            // Hidden at creation; Tick decides visibility on its next pass.
            _panel.SetActive(false);

            GameObject titleObj = new GameObject("GearShiftTitle", typeof(RectTransform));
            titleObj.transform.SetParent(_panel.transform, false);

            // Title centered 25 px below the top edge, the middle of the 50 px header band.
            RectTransform rect = (RectTransform)titleObj.transform;
            rect.anchorMax = new Vector2(0.5f, 1f);
            rect.anchorMin = new Vector2(0.5f, 1f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = new Vector2(0f, -25f);
            rect.sizeDelta = new Vector2(300f, 30f);

            TextMeshProUGUI title = titleObj.AddComponent<TextMeshProUGUI>();
            // Copying the player-name label's font, material, size, style and color makes the
            // title match the inventory; a fixed size and orange color are used when that label is
            // absent.
            TMP_Text src = gui.m_playerName;

            if (src != null)
            {
                title.font = src.font;
                title.fontSharedMaterial = src.fontSharedMaterial;
                title.fontSize = src.fontSize;
                title.fontStyle = src.fontStyle;
                title.color = src.color;
            }
            else
            {
                title.fontSize = 20f;
                title.color = GUIManager.Instance.ValheimOrange;
            }

            title.alignment = TextAlignmentOptions.Center;
            title.textWrappingMode = TextWrappingModes.NoWrap;
            // The title does not capture pointer events, so clicks on it fall through to the
            // panel.
            title.raycastTarget = false;
            title.text = Notifier.Localize("$gearshift_window_title");
            _titleText = title;

            // The panel child holding the actual controls; rebuilt by Layout.
            _content = new GameObject("GearShiftContent", typeof(RectTransform));
            _content.transform.SetParent(_panel.transform, false);

            // Stretched over the whole panel, so Layout's top-left and bottom-center anchored
            // positions are measured from the panel's own edges.
            RectTransform contentRect = (RectTransform)_content.transform;
            contentRect.anchorMin = Vector2.zero;
            contentRect.anchorMax = Vector2.one;
            contentRect.offsetMin = Vector2.zero;
            contentRect.offsetMax = Vector2.zero;

            // Docked tab on the player inventory panel.
            _inventoryButton = InventoryButton.Create(gui);
        }

        /// <summary>
        /// Redrawn on dirty. Geometry rebuilds only when the set count, the slot count
        /// or the read-only state changes.
        /// </summary>
        private static void Refresh(InventorySnapshot snapshot)
        {
            if (!PersistenceAdapter.IsLoaded)
            {
                return;
            }

            SetStore store = PersistenceAdapter.Store;
            GearShiftConfig config = GearShiftRuntime.Config;

            // Writable stores are brought to the configured set count before rows are counted; a
            // read-only store is left as it is.
            if (!store.IsReadOnly)
            {
                store.EnsureCount(config.SetCount.Value);
            }

            // Example: SetCount 5 with 7 stored sets gives 5 rows, with 3 stored sets gives 3; a
            // read-only store gives 0.
            int rows = store.IsReadOnly
                ? 0
                : Math.Min(config.SetCount.Value, store.Sets.Count);
            int slots = GearShiftRuntime.ActiveSlotIds.Count;

            // Layout runs only when one of these three values differs from what was last built;
            // otherwise the existing controls are refilled.
            if (rows != _builtRows || slots != _builtSlots || store.IsReadOnly != _builtReadOnly)
            {
                Layout(rows, slots, store.IsReadOnly);
            }

            if (store.IsReadOnly)
            {
                // Read-only: there are no rows to fill.
                return;
            }

            // Example: row 4 selected after the set count drops to 3 rows; selection moves to the
            // active set if it is one of the rows, else to row 0.
            if (_selected < 0 || _selected >= rows)
            {
                // Select the active set, or the first one.
                _selected = store.ActiveIndex >= 0 && store.ActiveIndex < rows
                    ? store.ActiveIndex
                    : 0;
            }

            IReadOnlyList<ItemSnapshot> live = snapshot == null
                ? new ItemSnapshot[0]
                : snapshot.Items;

            // A leave plan is built only for an in-range pending target, comparing that set with
            // the set being left.
            int pending = EquipAdapter.PendingTargetIndex;

            SwitchPlan leavePlan = null;

            if (pending >= 0 && pending < rows)
            {
                leavePlan = SwitchPlanner.Plan(store.Sets[pending],
                    EquipAdapter.LeavingSet(store, pending),
                    GearShiftRuntime.ActiveSlotIds, live);
            }

            for (int i = 0; i < rows; i++)
            {
                LoadoutSet set = store.Sets[i];

                Names[i].text = Notifier.DisplayName(set, i);
                // The selected row's name is orange and the others beige.
                Names[i].color = i == _selected
                    ? GUIManager.Instance.ValheimOrange
                    : GUIManager.Instance.ValheimBeige;

                ActiveLabels[i].SetActive(i == store.ActiveIndex);

                // Forward plan for the row: what the switch button would prepare.
                SwitchPlan rowPlan = SwitchPlanner.Plan(set, GearShiftRuntime.ActiveSlotIds, live);

                for (int col = 0; col < slots; col++)
                {
                    bool equipping = false;

                    // A slot is highlighted as equipping in the pending row when the target equips
                    // it, or in the active row when the leaving set stashes it.
                    if (leavePlan != null)
                    {
                        SlotOutcome pendingOutcome = leavePlan.Slots[col].Outcome;

                        equipping = i == pending && pendingOutcome == SlotOutcome.Equip
                            || i == store.ActiveIndex && pendingOutcome == SlotOutcome.Unequip;
                    }

                    // Each ghost gets its column's forward plan from this row's own set, and the
                    // live snapshot, which may be null.
                    Slots[i * slots + col].Show(rowPlan.Slots[col], snapshot, equipping);
                }
            }
        }

        /// <summary>
        /// Geometry for the required rows and slots, sized from the game's own inventory
        /// grid.
        /// </summary>
        private static void Layout(int rows, int slots, bool readOnly)
        {
            // Unity's Destroy is deferred to the end of the frame, so the old children linger
            // until then while the new ones are created.
            if (_content != null)
            {
                Transform parent = _content.transform;

                for (int i = parent.childCount - 1; i >= 0; i--)
                {
                    UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
                }
            }

            // Emptied together with the controls, so list indexes always match the controls being
            // built.
            Slots.Clear();
            Names.Clear();
            ActiveLabels.Clear();

            if (_gui == null || _panel == null || _content == null)
            {
                return;
            }

            // 72px header: the title bar (50) plus a row of labels above the grid.
            float elementSpace = _gui.m_playerGrid.m_elementSpace;
            // Example: slot spacing 70 with 6 slots gives 150 + 30 + 420 + 20 = 620 px; with 4
            // slots the sum is 480, so the 590 px minimum applies.
            float width = Mathf.Max(MinWidth, NameColumn + 30f + slots * elementSpace + Padding);
            // Example: slot spacing 70 with 2 rows gives 72 + 2 * 80 + 100 = 332 px.
            float height = 72f + rows * (elementSpace + RowGap) + Footer;

            if (readOnly)
            {
                // A single label is all there is.
                width = 500f;
                height = 120f;
            }

            RectTransform panelRect = (RectTransform)_panel.transform;
            panelRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            panelRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            // A larger panel can now overhang the screen, so it is pulled back inside after
            // resizing.
            KeepOnScreen();

            if (readOnly)
            {
                // No columns and no buttons: with nothing to manage, a grid would be
                // dead rows.
                Text readOnlyText = GUIManager.Instance.CreateText(Notifier.Localize("$gearshift_msg_readonly"), _content.transform, new Vector2(0.5f, 0.5f),
                    new Vector2(0.5f, 0.5f), new Vector2(0f, -10f), GUIManager.Instance.AveriaSerifBold,
                    16, GUIManager.Instance.ValheimBeige, true, Color.black, width - 40f, 60f, false).GetComponent<Text>();

                if (readOnlyText != null)
                {
                    readOnlyText.alignment = TextAnchor.MiddleCenter;
                }

                // Recording the built state keeps Refresh from laying out again until one of these
                // values changes.
                _builtRows = 0;
                _builtSlots = slots;
                _builtReadOnly = true;

                return;
            }

            for (int col = 0; col < slots; col++)
            {
                // Centered on its column with the same x formula the ghost slots use, so headers
                // line up with slots; y -61 falls in the 22 px label band above the first row.
                Text colHeader = GUIManager.Instance.CreateText(
                    Notifier.Localize(GearShiftRuntime.SlotToken(GearShiftRuntime.ActiveSlotIds[col])),
                    _content.transform,
                    new Vector2(0f, 1f),
                    new Vector2(0f, 1f),
                    new Vector2(NameColumn + 30f + col * elementSpace + elementSpace / 2f, -61f),
                    GUIManager.Instance.AveriaSerifBold,
                    14,
                    GUIManager.Instance.ValheimBeige,
                    true,
                    Color.black,
                    elementSpace,
                    ColumnHeader,
                    false).GetComponent<Text>();

                if (colHeader != null)
                {
                    colHeader.alignment = TextAnchor.MiddleCenter;

                    // The column is handed the game's slot width as is, and what fits
                    // differs per language, so the text shrinks to fit and is truncated
                    // beyond that.
                    colHeader.resizeTextForBestFit = true;
                    colHeader.resizeTextMinSize = 9;
                    colHeader.resizeTextMaxSize = 14;
                    colHeader.horizontalOverflow = HorizontalWrapMode.Wrap;
                    colHeader.verticalOverflow = VerticalWrapMode.Truncate;
                }
            }

            for (int row = 0; row < rows; row++)
            {
                // Center line of the row; row 0 with spacing 70 gives -(72 + 35) = -107.
                float y = -(72f + row * (elementSpace + RowGap) + elementSpace / 2f);
                // Centered 95 px from the left, so the 150 px button spans 20 to 170; it sits 8 px
                // above the row center with the active label below it.
                GameObject nameButton = GUIManager.Instance.CreateButton(
                    string.Empty,
                    _content.transform,
                    new Vector2(0f, 1f),
                    new Vector2(0f, 1f),
                    new Vector2(10f + 85f, y + 8f),
                    NameColumn,
                    30f);
                MuteSelectSound(nameButton);

                Text nameText = nameButton.GetComponentInChildren<Text>();

                if (nameText != null)
                {
                    Names.Add(nameText);
                }

                Button nameButtonComponent = nameButton.GetComponent<Button>();

                if (nameButtonComponent != null)
                {
                    // A copy per iteration, because a lambda capturing the loop variable would see
                    // its final value and every button would select the same row.
                    int index = row;
                    // Exceptions are caught per click, so a failing select is logged instead of
                    // reaching the UI event system.
                    nameButtonComponent.onClick.AddListener(delegate
                    {
                        try
                        {
                            Select(index);
                        }
                        catch (Exception e)
                        {
                            Log.Error("Set select failed: " + e);
                        }
                    });
                }

                GameObject active = GUIManager.Instance.CreateText(
                    Notifier.Localize("$gearshift_active"),
                    _content.transform,
                    new Vector2(0f, 1f),
                    new Vector2(0f, 1f),
                    new Vector2(10f + 85f, y - Padding),
                    GUIManager.Instance.AveriaSerifBold,
                    14,
                    GUIManager.Instance.ValheimOrange,
                    true,
                    Color.black,
                    NameColumn,
                    Padding,
                    false);
                Text activeText = active.GetComponent<Text>();

                if (activeText != null)
                {
                    activeText.alignment = TextAnchor.MiddleCenter;
                }

                ActiveLabels.Add(active);
                // Hidden at creation; Refresh shows it only on the store's active row.
                active.SetActive(false);

                for (int col = 0; col < slots; col++)
                {
                    // Each ghost is cloned from the game's own inventory slot prefab and carries
                    // its row and slot id, which the click handlers read back.
                    GhostSlot ghost = GhostSlot.Create(
                        _gui.m_playerGrid.m_elementPrefab,
                        _content.transform,
                        new Vector2(NameColumn + 30f + col * elementSpace + elementSpace / 2f, y),
                        row,
                        GearShiftRuntime.ActiveSlotIds[col],
                        OnSlotLeft,
                        OnSlotRight);
                    Slots.Add(ghost);
                }
            }

            // Four 130 px buttons centered at -210, -70, 70 and 210 leave 10 px gaps, 70 px above
            // the bottom; Close sits alone, centered 30 px above it.
            AddFooterButton(
                GUIManager.Instance.CreateButton(
                    Notifier.Localize("$gearshift_button_equip"),
                    _content.transform,
                    new Vector2(0.5f, 0f),
                    new Vector2(0.5f, 0f),
                    new Vector2(-210f, 70f),
                    130f,
                    30f),
                OnEquip,
                "Equip");

            AddFooterButton(
                GUIManager.Instance.CreateButton(
                    Notifier.Localize("$gearshift_button_copy"),
                    _content.transform,
                    new Vector2(0.5f, 0f),
                    new Vector2(0.5f, 0f),
                    new Vector2(-70f, 70f),
                    130f,
                    30f),
                OnCopyEquipped,
                "Copy equipped");

            AddFooterButton(
                GUIManager.Instance.CreateButton(
                    Notifier.Localize("$gearshift_button_rename"),
                    _content.transform,
                    new Vector2(0.5f, 0f),
                    new Vector2(0.5f, 0f),
                    new Vector2(70f, 70f),
                    130f,
                    30f),
                OnRename,
                "Rename");

            AddFooterButton(
                GUIManager.Instance.CreateButton(
                    Notifier.Localize("$gearshift_button_clear"),
                    _content.transform,
                    new Vector2(0.5f, 0f),
                    new Vector2(0.5f, 0f),
                    new Vector2(210f, 70f),
                    130f,
                    30f),
                OnClearSet,
                "Clear");

            AddFooterButton(
                GUIManager.Instance.CreateButton(
                    Notifier.Localize("$menu_close"),
                    _content.transform,
                    new Vector2(0.5f, 0f),
                    new Vector2(0.5f, 0f),
                    new Vector2(0f, 30f),
                    130f,
                    30f),
                Close,
                "Close");

            // Stored last, after every control exists, for the change check in Refresh.
            _builtRows = rows;
            _builtSlots = slots;
            _builtReadOnly = false;
        }

        /// <summary>
        /// The woodpanel is draggable, so a rebuild at an old position could put its
        /// bottom buttons off-screen. Shift (never resize) the panel back inside its
        /// parent's bounds.
        /// </summary>
        private static void KeepOnScreen()
        {
            if (_panel == null)
            {
                return;
            }

            RectTransform panelRect = (RectTransform)_panel.transform;
            RectTransform holder = panelRect.parent as RectTransform;

            if (holder == null)
            {
                return;
            }

            // Bounds of the parent the panel is positioned in.
            Rect screen = holder.rect;

            // Layout not computed yet: nothing meaningful to clamp against.
            if (screen.width <= 0f || screen.height <= 0f)
            {
                return;
            }

            Vector2 size = panelRect.rect.size;
            // With the panel's center anchors, the half free width is the largest allowed offset.
            // Example: parent 1920 wide, panel 620 wide gives maxX 650, so an x of 900 becomes
            // 650. A panel wider than its parent gets 0 and is centered on that axis.
            float maxX = Mathf.Max(0f, (screen.width - size.x) / 2f);
            float maxY = Mathf.Max(0f, (screen.height - size.y) / 2f);
            panelRect.anchoredPosition = new Vector2(
                Mathf.Clamp(panelRect.anchoredPosition.x, -maxX, maxX),
                Mathf.Clamp(panelRect.anchoredPosition.y, -maxY, maxY));
        }

        /// <summary>
        /// The click itself is the feedback, so the select sound is detached from the
        /// button. Called per button rather than as a blanket mute.
        /// </summary>
        internal static void MuteSelectSound(GameObject button)
        {
            // Buttons without a ButtonSfx component are left untouched.
            ButtonSfx sfx = button.GetComponent<ButtonSfx>();

            if (sfx != null)
            {
                sfx.m_selectSfxPrefab = null;
            }
        }

        /// <summary>
        /// Verb-named log lines on failure: a swallowed exception is a button that silently
        /// does nothing.
        /// </summary>
        private static void AddFooterButton(GameObject button, Action action, string what)
        {
            MuteSelectSound(button);

            Button buttonComponent = button.GetComponent<Button>();

            // Without a Button component nothing is wired, and the button does nothing when
            // clicked.
            if (buttonComponent != null)
            {
                // The label names the action in the logged error, so a failing button can be told
                // apart from the others.
                buttonComponent.onClick.AddListener(delegate
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Log.Error(what + " failed: " + e);
                    }
                });
            }
        }

        /// <summary>
        /// Every store-editing handler's common preamble: true when a store is loaded
        /// and actually owned, with it handed back out.
        /// </summary>
        private static bool TryGetEditableStore(out SetStore store)
        {
            // The store is handed out even when false is returned; callers use it only after a
            // true result.
            store = PersistenceAdapter.Store;

            return PersistenceAdapter.IsLoaded && !store.IsReadOnly;
        }

        /// <summary>
        /// Every edit funnels through here: queued transfers are cancelled, an active set
        /// left without entries is deactivated, and the store is saved.
        /// </summary>
        private static void Commit()
        {
            // Cancelled first, so a queued transfer cannot keep acting on the set as it was before
            // the edit.
            EquipAdapter.CancelForEdit();

            SetStore store = PersistenceAdapter.Store;
            int activeIndex = store.ActiveIndex;

            // Example: clearing the last filled active slot of the active set leaves it with no
            // entries, so no set stays marked active.
            if (activeIndex >= 0 && activeIndex < store.Sets.Count
                && !store.Sets[activeIndex].HasEntryIn(GearShiftRuntime.ActiveSlotIds))
            {
                store.SetActive(-1);
            }

            PersistenceAdapter.Save();
            MarkDirty();
        }

        private static void Select(int index)
        {
            _selected = index;
            _dirty = true;
        }

        /// <summary>
        /// LMB: select the row and, with an item from the player's inventory carried,
        /// assign it to this slot. A refusal is reported instead of silently dropping
        /// the carried item.
        /// </summary>
        private static void OnSlotLeft(GhostSlot slot)
        {
            // Selecting comes first, so a plain click without a carried item still selects the
            // row.
            Select(slot.SetIndex);

            InventoryGui gui = InventoryGui.instance;

            if (gui == null)
            {
                return;
            }

            ItemDrop.ItemData carried = InventoryDrag.Carried(gui);

            if (carried == null)
            {
                return;
            }

            if (!TryGetEditableStore(out SetStore store))
            {
                return;
            }

            Player player = Player.m_localPlayer;

            if (player == null)
            {
                return;
            }

            // Items carried from a container or any other inventory are refused with a message.
            if (InventoryDrag.CarriedFrom(gui) != player.GetInventory())
            {
                Log.Debug("Assign refused: carried item is not from the player's inventory.");
                Notifier.Show(Notifier.Localize("$gearshift_msg_inventory_only"), MessageHud.MessageType.Center);

                return;
            }

            if (!SlotAdapter.Fits(carried, slot.SlotId))
            {
                Log.Debug("Assign refused: " + carried.m_shared.m_name + " does not fit " + slot.SlotId + ".");

                Notifier.Show(
                    Notifier.Localize("$gearshift_msg_does_not_fit", Notifier.Localize(carried.m_shared.m_name)),
                    MessageHud.MessageType.Center);

                return;
            }

            // No reference can be made for the item, so nothing is stored and the item stays
            // carried, without a message.
            ItemRef itemRef = InventorySnapshot.RefOf(carried);

            if (itemRef == null)
            {
                return;
            }

            // The carried item is released only once the entry is stored; otherwise the player
            // keeps holding it.
            if (store.SetEntry(slot.SetIndex, slot.SlotId, itemRef))
            {
                InventoryDrag.Release(gui);
                Commit();
            }
        }

        /// <summary>
        /// RMB: clear the assigned item from this slot.
        /// </summary>
        private static void OnSlotRight(GhostSlot slot)
        {
            // With no editable store, the click neither selects the row nor clears anything.
            if (!TryGetEditableStore(out SetStore store))
            {
                return;
            }

            Select(slot.SetIndex);

            // Commit runs only when an entry was actually removed.
            if (store.ClearEntry(slot.SetIndex, slot.SlotId))
            {
                Commit();
            }
        }

        /// <summary>
        /// Captures the currently equipped items into the selected set's active slots.
        /// </summary>
        private static void OnCopyEquipped()
        {
            if (!TryGetEditableStore(out SetStore store) || _selected < 0 || _selected >= store.Sets.Count)
            {
                return;
            }

            Player player = Player.m_localPlayer;

            if (player == null)
            {
                return;
            }

            // A fresh snapshot, not the one from the last redraw, so the copy reflects what is
            // worn right now.
            InventorySnapshot snapshot = InventorySnapshot.Take(player);
            EquippedCapture.Capture(store, _selected, GearShiftRuntime.ActiveSlotIds, snapshot.Items);

            Commit();
        }

        private static void OnEquip()
        {
            if (!PersistenceAdapter.IsLoaded || _selected < 0)
            {
                return;
            }

            Player player = Player.m_localPlayer;

            if (player == null)
            {
                return;
            }

            // The actual switch is left to InputController with the selected row's index.
            InputController.SwitchTo(player, _selected);
        }

        /// <summary>
        /// Opens the game's text input to rename the selected row.
        /// </summary>
        private static void OnRename()
        {
            if (!TryGetEditableStore(out SetStore store) || _selected < 0 || _selected >= store.Sets.Count)
            {
                return;
            }

            TextInput input = TextInput.instance;

            if (input == null)
            {
                Log.Warning("Rename unavailable: no text input.");
                return;
            }

            // The receiver holds the store and index taken now, so changing the selection while
            // typing does not change which set is renamed; input is limited to the longest name a
            // set keeps.
            input.RequestText(new RenameReceiver(store, _selected), "$gearshift_rename_topic", SetNameRules.MaxLength);
        }

        /// <summary>
        /// Wipes the selected set's active slots. Asks first, because clearing cannot be
        /// undone.
        /// </summary>
        private static void OnClearSet()
        {
            if (!TryGetEditableStore(out SetStore store) || _selected < 0 || _selected >= store.Sets.Count)
            {
                return;
            }

            // Captured for the confirmation callback, so a yes applies to the row selected at
            // click time.
            int index = _selected;
            LoadoutSet set = store.Sets[index];

            if (!set.HasEntryIn(GearShiftRuntime.ActiveSlotIds))
            {
                // Nothing to lose: spare the player a prompt about nothing.
                return;
            }

            if (!UnifiedPopup.IsAvailable())
            {
                Log.Warning("Clear unavailable: no popup.");

                return;
            }

            // One prompt at a time.
            CancelConfirm();

            // Set before pushing, so IsConfirmShown and CancelConfirm recognise the prompt as
            // ours.
            _confirmShown = true;

            // Yes runs the clear for the captured index; no goes through CancelConfirm, which pops
            // the prompt.
            UnifiedPopup.Push(new YesNoPopup(
                Notifier.DisplayName(set, index),
                Notifier.Localize("$gearshift_confirm_clear"),
                delegate
                {
                    OnClearConfirmed(index);
                },
                CancelConfirm,
                false,
                false));
        }

        private static void OnClearConfirmed(int index)
        {
            // Runs from the popup's callback, so failures are logged here instead of escaping into
            // the popup code.
            try
            {
                CancelConfirm();

                // Checked again, because the store can be unloaded, become read-only or shrink
                // between showing the prompt and the answer.
                if (!TryGetEditableStore(out SetStore store) || index < 0 || index >= store.Sets.Count)
                {
                    return;
                }

                // ClearSet touches only the active slots, and Commit runs only when something was
                // cleared.
                if (store.ClearSet(index, GearShiftRuntime.ActiveSlotIds))
                {
                    Commit();
                }
            }
            catch (Exception e)
            {
                Log.Error("Clear failed: " + e);
            }
        }

        private static void SavePosition()
        {
            if (_panel == null)
            {
                return;
            }

            GearShiftConfig config = GearShiftRuntime.Config;
            RectTransform panelRect = (RectTransform)_panel.transform;
            float x = panelRect.anchoredPosition.x;
            float y = panelRect.anchoredPosition.y;

            // The finally block lowers the flag even when a config write throws.
            _savingPosition = true;

            try
            {
                // Only a value that differs beyond float tolerance is written, so unchanged
                // positions raise no config change.
                if (!Mathf.Approximately(config.WindowPositionX.Value, x))
                {
                    config.WindowPositionX.Value = x;
                }

                if (!Mathf.Approximately(config.WindowPositionY.Value, y))
                {
                    config.WindowPositionY.Value = y;
                }
            }
            finally
            {
                _savingPosition = false;
            }
        }

        /// <summary>
        /// Config change hook. Our own drag saves are ignored by the flag, so a
        /// round-trip never re-moves the window under the player's cursor.
        /// </summary>
        internal static void ApplyPosition()
        {
            if (_panel == null || _savingPosition)
            {
                return;
            }

            GearShiftConfig config = GearShiftRuntime.Config;
            RectTransform panelRect = (RectTransform)_panel.transform;
            Vector2 position = new Vector2(config.WindowPositionX.Value, config.WindowPositionY.Value);

            // Already at the configured position, so nothing moves.
            if (Mathf.Approximately(panelRect.anchoredPosition.x, position.x)
                && Mathf.Approximately(panelRect.anchoredPosition.y, position.y))
            {
                return;
            }

            // A position from config can lie outside the current screen, so it is clamped right
            // after being applied.
            panelRect.anchoredPosition = position;
            KeepOnScreen();
        }

        private static void RefreshTab(InventorySnapshot snapshot)
        {
            // With no store loaded the tab is not refreshed and keeps its previous content.
            if (!PersistenceAdapter.IsLoaded)
            {
                return;
            }

            InventoryButton.Refresh(PersistenceAdapter.Store, GearShiftRuntime.ActiveSlotIds, snapshot);
        }
    }
}
